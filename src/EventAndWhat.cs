using System.Collections.Generic;

namespace Raumplaner2
{
    /// <summary>
    /// One patient row of the day view. The renderer finds a row by its index in the list, so
    /// the y position and the events it is given are not kept.
    /// </summary>
    public class MemberEventAndWhat
    {
        public string m_sMember;

        public MemberEventAndWhat(string sMember, int iY, List<HolidaysAndEventsEx> events)
        {
            m_sMember = sMember;
        }
    }

    /// <summary>
    /// One room row of the day view.
    /// </summary>
    public class RoomEventAndWhat
    {
        public string m_sRoom;

        public RoomEventAndWhat(string sRoom, int iY, List<HolidaysAndEventsEx> events)
        {
            m_sRoom = sRoom;
        }
    }

    /// <summary>
    /// One therapist row of the day view.
    /// </summary>
    public class BehandlerEventAndWhat
    {
        public string m_sBehandler;

        public BehandlerEventAndWhat(string sBehandler, int iY, List<HolidaysAndEventsEx> events)
        {
            m_sBehandler = sBehandler;
        }
    }
}
