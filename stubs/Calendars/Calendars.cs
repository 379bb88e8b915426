// Stand-in for the device calendar plugin. The device's calendars are a setting of the stand-in;
// each keeps the events added to it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Calendars.Abstractions;

namespace Plugin.Calendars.Abstractions
{
    public class Calendar
    {
        public string Name { get; set; }
        public List<CalendarEvent> Events { get; } = new List<CalendarEvent>();
    }

    public class CalendarEvent
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public IList<CalendarEventReminder> Reminders { get; set; }
    }

    public class CalendarEventReminder
    {
    }

    public interface ICalendars
    {
        Task<IList<Calendar>> GetCalendarsAsync();
        Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent);
    }
}

namespace Plugin.Calendars
{
    public class DeviceCalendars : ICalendars
    {
        public List<Calendar> Calendars { get; } = new List<Calendar>();

        public Task<IList<Calendar>> GetCalendarsAsync()
        {
            return Task.FromResult<IList<Calendar>>(Calendars.ToArray());
        }

        /// <summary>
        /// The event is kept only in memory and matched by object identity, so passing the same
        /// object again updates nothing but the printout; the plugin writes to the device calendar
        /// and assigns the event an ExternalID.
        /// </summary>
        public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            if (!calendar.Events.Contains(calendarEvent))
                calendar.Events.Add(calendarEvent);
            Console.WriteLine($"calendar {calendar.Name}: {calendarEvent.Name} {calendarEvent.Start:g}-{calendarEvent.End:t}");
            return Task.CompletedTask;
        }
    }

    public static class CrossCalendars
    {
        public static DeviceCalendars Current { get; } = new DeviceCalendars();
    }
}
