/*
 * One row of the room grid in AddRoom: a name, a city and a street.
 */
using System;

namespace Raumplaner2
{
public class RoomLocation
{
    public String Name { get; set; }
    public String City { get; set; }
    public String Street { get; set; }
}
}
