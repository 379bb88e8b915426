/*
 * Shows one event taken from BindingContext, logs a visit to analytics when the page appears, and
 * shows the Register button only when the event has a URL. Register opens that URL outside the
 * app. Add to Calendar asks which device calendar to use, by name, and writes the event there with
 * one reminder. Without calendar permission it instead offers to request it. Web links inside the
 * page open outside the app rather than in the web view.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ElvaRa.Models;
using ElvaRa.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using ElvaRa.Controls;
using Xamarin.Essentials;



namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDetailPage : ContentPage
    {
		/// <summary>
		/// Set while the permission alert is awaited, so repeated taps show one alert at a time.
		/// </summary>
		bool showingDialog;
		public EventDetailPage()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			// BindingContext must already be a RALVEVANEvent before the page appears.
			Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Event Detail Page Visited", new Dictionary<string, string>
			{
				{ "EventName", ((RALVEVANEvent)this.BindingContext).EventName},


			});
			base.OnAppearing();
			if (!string.IsNullOrEmpty(((RALVEVANEvent)this.BindingContext).EventURL))
			{
				Register .IsVisible = true;
			}
			else
			{
				Register.IsVisible = false;
			}
		}

		void Register_Clicked(object sender, EventArgs e)
		{
			Xamarin.Forms.Device.OpenUri(new Uri(((RALVEVANEvent)this.BindingContext).EventURL));
		}

		async void AddToCalendar_Clicked(object sender, EventArgs e)
		{
			var item = (RALVEVANEvent)this.BindingContext;
			if (DependencyService.Get<PermissionHelper>().hasCalendarPermission())
			{
				var calendars = await CrossCalendars.Current.GetCalendarsAsync();
				List<string> cals = new List<string>();
				foreach (Calendar cal in calendars)
				{
					cals.Add(cal.Name);
				}
				var selectedCalendar = await this.DisplayActionSheet("What calendar would you like to add this event to?", "Cancel", null, cals.ToArray());
				// Dismissing the sheet gives null, which adds nothing, as Cancel does.
				if (selectedCalendar != null && selectedCalendar != "Cancel")
				{

					var calendarEvent = new CalendarEvent
					{
						Name = item.EventName,
						Description = item.EventDescription,
						Location = item.EventAddress + " " + item.EventCity + ", " + item.EventState + ", " + item.EventZipCode + " in " + item.Room,
						Start = item.StartDate.Value.Date + item.StartTime.Value.TimeOfDay,
						End = item.StartDate.Value.Date + item.EndTime.Value.TimeOfDay,
						Reminders = new List<CalendarEventReminder> { new CalendarEventReminder() }

					};
					// cals was filled in the same order as calendars, so the index maps a name
					// back to its calendar; with duplicate names the first one is used.
					await CrossCalendars.Current.AddOrUpdateEventAsync(calendars[cals.IndexOf(selectedCalendar)], calendarEvent);
					DependencyService.Get<IToastMessage>().LongAlert("Event Added");
				}
			}
			else
			{
				if (!showingDialog)
				{
					showingDialog = true;
					var answer = await DisplayAlert("Calendar Permission is Required", "In order to add events to your callendar access is required", "Turn on permission", "Dismiss");
					if (answer == true)
					{
						showingDialog = false;
						DependencyService.Get<PermissionHelper>().RequestCalendarPermission();
					}
					else
					{
						showingDialog = false;
					}
				}
			}
		}

		void Webview_Navigating(System.Object sender, Xamarin.Forms.WebNavigatingEventArgs e)
		{
			// Any URL beginning with http, https included, goes to the system browser.
			if (e.Url.StartsWith("http") || e.Url.StartsWith("https"))
			{
				try
				{
					Xamarin.Forms.Device.OpenUri(new Uri(e.Url));
				}

				catch (Exception)
				{
					
				}
				// The web view never loads these links itself, even when opening them failed.
				e.Cancel = true;
			}

		}
	}
}
