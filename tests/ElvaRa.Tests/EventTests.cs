/*
 * Checks the events list, its date filter, the detail and registration pages, adding an event to a
 * calendar, and opening a news article. Detail selects an event by name and waits for a detail
 * page bound to that same item. The calendar tests queue one answer for each tap and then count
 * alerts, toasts and calendar events to check which taps added something. Calendar permission
 * comes either from GrantedPermissions or from GrantOnRequest when the permission alert is
 * answered.
 */
using System;
using System.Globalization;
using System.Linq;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using ElvaRa.Views;
using Plugin.Calendars;
using Xamarin.Forms;
using Xunit;
using Calendar = Plugin.Calendars.Abstractions.Calendar;

namespace ElvaRa.Tests
{
    public class EventTests : PhoneTest
    {
        /// <summary>
        /// The wait checks the detail page's binding context, so an older detail page for another
        /// event does not count.
        /// </summary>
        EventDetailPage Detail(EventsPage page, string name)
        {
            var item = ((EventPageViewModel)page.BindingContext).RALVEVANEvents.Single(e => e.EventName == name);
            Select(page.FindByName<ListView>("ListEventItems"), item);
            Until(() => Current is EventDetailPage detail && detail.BindingContext == item, name);
            return (EventDetailPage)Current;
        }

        [Fact]
        public void EventsFromTheChosenDateOpenTheirDetailsAndRegistration()
        {
            var page = Open<EventsPage>(MenuItemType.Events);
            var names = ((EventPageViewModel)page.BindingContext).RALVEVANEvents.Select(e => e.EventName);
            // With the default date, all four events are listed in this order.
            Assert.Equal(new[] { "Blood Pressure Screening", "Diabetes Support Group", "Childbirth Class", "CPR Training" }, names);

            Phone.Run(() =>
            {
                // A phone set to another culture asks for the same date.
                var culture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                // The culture is restored in finally so that later code runs under the original
                // culture. A date three days ahead leaves only the two later events.
                try { Find<DatePicker>(page).Date = DateTime.Today.AddDays(3); }
                finally { CultureInfo.CurrentCulture = culture; }
            });
            Assert.Equal(new[] { "Childbirth Class", "CPR Training" }, ((EventPageViewModel)page.BindingContext).RALVEVANEvents.Select(e => e.EventName));

            Detail(page, "Childbirth Class");
            Phone.Run(() => Main.Detail.Navigation.PopAsync());
            // Selecting the same row a second time, after popping back, still opens its detail.
            var detail = Detail(page, "Childbirth Class");
            var register = detail.FindByName<Button>("Register");
            Assert.True(register.IsVisible);
            Tap(register);
            // A web view navigating to a new page is also handed out as an opened link, after the
            // registration link.
            Phone.Run(() => ((IWebViewController)detail.FindByName<WebView>("webview")).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "https://www.example.org/bp")));
            Assert.Equal(new[] { "https://events.example.org/childbirth", "https://www.example.org/bp" }, Phone.OpenedLinks);
            NoCrash();
        }

        [Fact]
        public void AnEventWithoutARegistrationLinkHidesRegister()
        {
            var page = Open<EventsPage>(MenuItemType.Events);

            Assert.False(Detail(page, "CPR Training").FindByName<Button>("Register").IsVisible);
            // The list row's own Register button is hidden as well for an event without a link.
            Assert.False(Find<Button>(Row(page.FindByName<ListView>("ListEventItems"), ((EventPageViewModel)page.BindingContext).RALVEVANEvents.Single(e => e.EventName == "Diabetes Support Group")), b => b.Text == "Register").IsVisible);
        }

        [Fact]
        public void AnEventIsAddedToTheChosenCalendarWithItsTimesAndAReminder()
        {
            Phone.GrantedPermissions.Add("calendar");
            Phone.Run(() => CrossCalendars.Current.Calendars.AddRange(new[] { new Calendar { Name = "Personal" }, new Calendar { Name = "Work" } }));
            // One answer for each of the three taps: "Work" picks the second calendar, while
            // "Cancel" and the null dismissal add nothing.
            Phone.Answers.Enqueue("Work");
            Phone.Answers.Enqueue("Cancel");
            Phone.Answers.Enqueue(null);
            var detail = Detail(Open<EventsPage>(MenuItemType.Events), "Diabetes Support Group");

            Tap(detail.FindByName<Button>("AddToCalendar"));
            Until(() => Phone.Toasts.Contains("Event Added"), "the event added");
            Tap(detail.FindByName<Button>("AddToCalendar"));
            Until(() => Phone.Alerts.Count == 2, "asked again");
            Tap(detail.FindByName<Button>("AddToCalendar"));
            Until(() => Phone.Alerts.Count == 3, "asked and dismissed");

            var added = Assert.Single(CrossCalendars.Current.Calendars[1].Events);
            Assert.Empty(CrossCalendars.Current.Calendars[0].Events);
            Assert.Equal(("Diabetes Support Group", "48 Elm Street Example City, LA, 00501 in Room 2"), (added.Name, added.Location));
            // The event starts at 18:00 two days ahead and ends at 19:30.
            Assert.Equal((DateTime.Today.AddDays(2).AddHours(18), DateTime.Today.AddDays(2).AddHours(19.5)), (added.Start, added.End));
            Assert.Single(added.Reminders);
            // Only the first tap added an event, so "Event Added" appears once.
            Assert.Equal(new[] { "Event Added" }, Phone.Toasts);
            NoCrash();
        }

        [Fact]
        public void WithoutCalendarPermissionItAsksAgainOnlyOnceAnswered()
        {
            var detail = Detail(Open<EventsPage>(MenuItemType.Events), "Childbirth Class");

            // Without permission, the second tap raises no second alert while the first is still
            // unanswered.
            Tap(detail.FindByName<Button>("AddToCalendar"));
            Tap(detail.FindByName<Button>("AddToCalendar"));
            Assert.Single(Phone.Alerts);
            Phone.GrantOnRequest = true;
            // With GrantOnRequest set, this answer leads to the calendar permission being granted.
            // The next tap then offers the calendars.
            Phone.Answer("Turn on permission");
            Until(() => Phone.GrantedPermissions.Contains("calendar"), "the permission asked for");
            Tap(detail.FindByName<Button>("AddToCalendar"));
            Until(() => Phone.Alerts.Count == 2, "the calendars offered");
        }

        [Fact]
        public void ANewsItemOpensItsArticle()
        {
            Phone.Launch();
            var home = Shown<WelcomePage>();
            Until(() => ((WelcomeViewModel)home.BindingContext).RALVEVANNews?.Count == 5, "the news");
            var article = ((WelcomeViewModel)home.BindingContext).RALVEVANNews[1];

            // Selecting the second news item opens its article, with the item's title in the label
            // and its HTML in the web view.
            Select(Field<ListView>(home, "NewsList"), article);
            Until(() => Current is NewsDetailPage, "the article");
            var content = (HtmlWebViewSource)Find<WebView>(Current).Source;
            Assert.Equal(("Flu Shots Available", "<p>Walk in for a flu shot.</p>"), (Find<Label>(Current).Text, content.Html));
        }
    }
}
