/*
 * Tests the prescriptions page: name suggestions, adding, editing and deactivating, reminders, and
 * merging prescriptions from the provider. ViewModel casts a page's binding context. Reminder adds
 * one medication and opens its reminder page, returning that page and the saved Prescription
 * through the out parameter. Reminder tests read Phone.Notifications, keyed by prescription Id,
 * and the "Prescription" database to check that hasReminder stays in step with the scheduled
 * notification.
 */
using System;
using System.Linq;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.Services;
using ElvaRa.ViewModels;
using ElvaRa.Views;
using Xamarin.Forms;
using Xunit;

namespace ElvaRa.Tests
{
    public class MedicationTests : PhoneTest
    {
        static MyPrescriptionsViewModel ViewModel(Page page) => (MyPrescriptionsViewModel)page.BindingContext;

        [Fact]
        public void MedicationsAreAddedWithSuggestionsEditedAndDeactivated()
        {
            var page = Open<MyPrescriptionsPage>(MenuItemType.MyPrescriptions);
            // The add form's overlay is open as soon as the page appears.
            Assert.True(page.FindByName<StackLayout>("Overlay").IsVisible);
            var name = page.FindByName<Entry>("PrescriptionDescription");
            var suggestions = page.FindByName<ListView>("DrugListView");

            // Each one-character edit triggers a lookup. "Me" still keeps Omeprazole, so a name
            // matches when it holds the text anywhere, regardless of case.
            Type(name, "M");
            Until(() => ViewModel(page).Drugs.Contains("Amoxicillin") && suggestions.IsVisible, "the suggestions");
            Type(name, "Me");
            Until(() => ViewModel(page).Drugs.SequenceEqual(new[] { "Metformin", "Metoprolol", "Omeprazole" }), "fewer suggestions");
            Type(name, "Met");
            Until(() => ViewModel(page).Drugs.SequenceEqual(new[] { "Metformin", "Metoprolol" }), "the last suggestions");
            // Picking a suggestion copies it into the entry and hides the list.
            Select(suggestions, "Metformin");
            Assert.Equal("Metformin", name.Text);
            Assert.False(suggestions.IsVisible);
            // Clearing the selection to null must leave the typed name alone.
            Select(suggestions, null);
            Assert.Equal("Metformin", name.Text);
            Type(page.FindByName<Entry>("PrescriptionStrength"), "500 mg");
            Tap(page.FindByName<Button>("SaveBtn"));
            // The toast joins the description and strength with a space.
            Assert.Contains("Metformin 500 mg added", Phone.Toasts);
            var metformin = Assert.Single(ViewModel(page).Prescriptions);

            // Selecting then closing through the overlay's image button must allow the same row to
            // be selected again, and that reopens the update overlay.
            Select(page.FindByName<ListView>("MedCollection"), metformin);
            Tap(Find<ImageButton>(page.FindByName<StackLayout>("UpdateOverlay")));
            Select(page.FindByName<ListView>("MedCollection"), metformin);
            Assert.True(page.FindByName<StackLayout>("UpdateOverlay").IsVisible);
            Assert.Equal("500 mg", page.FindByName<Entry>("UpdatePrescriptionStrength").Text);
            Type(page.FindByName<Entry>("UpdatePrescriptionStrength"), "850 mg");
            var row = Row(page.FindByName<ListView>("MedCollection"), metformin);
            Tap(Find<ImageButton>(row));
            Tap(page.FindByName<Button>("UpdateBtn"));
            Assert.Equal("850 mg", Assert.Single(ViewModel(page).Prescriptions).PrescriptionStrength);

            // Refill only shows "Feature Not Yet Supported".
            Tap(Find<Button>(row, b => b.Text == "Refill"));
            // The row's image button deactivates the medication: it leaves the list but stays in
            // the database with IsActive false.
            Tap(Find<ImageButton>(Row(page.FindByName<ListView>("MedCollection"), ViewModel(page).Prescriptions[0])));
            Assert.Empty(ViewModel(page).Prescriptions);
            Assert.False(Phone.Run(() => new Database("Prescription").GetItems<Prescription>()).Single().IsActive);
            // The update toast carries the new strength.
            Assert.Equal(new[] { "Metformin 500 mg added", "Metformin 850 mg updated", "Feature Not Yet Supported" }, Phone.Toasts);
            NoCrash();
        }
        /// <summary>
        /// Saves a medication with only a description, so its toast has two spaces ("Lisinopril
        /// added") where the empty strength would go.
        /// </summary>
        MedReminder Reminder(out Prescription med)
        {
            var page = Open<MyPrescriptionsPage>(MenuItemType.MyPrescriptions);
            Type(page.FindByName<Entry>("PrescriptionDescription"), "Lisinopril");
            Tap(page.FindByName<Button>("SaveBtn"));
            med = ViewModel(page).Prescriptions.Single();
            Tap(Find<Button>(Row(page.FindByName<ListView>("MedCollection"), med), b => b.Text == "Setup Reminders"));
            return Shown<MedReminder>();
        }

        [Fact]
        public void AReminderIsScheduledForTheMedicationAndCancelledWhenSwitchedOff()
        {
            var page = Reminder(out var med);
            var frequency = page.FindByName<Entry>("frequencyTxt");
            var reminders = page.FindByName<Switch>("NoteSwitch");

            // Typing a frequency turns the reminder switch on.
            Type(frequency, "2");
            Assert.True(reminders.IsToggled);
            // Unit 1 is days: 2 × 86400 = 172800 seconds appears in the notification text.
            Phone.Run(() => page.FindByName<Picker>("FrequencyType").SelectedIndex = 1);
            Tap(page.FindByName<Button>("saveBtn"));
            // Only the text before " from " is compared.
            Assert.Equal("ElvaRa Presciption Reminder: It is time to take Lisinopril  every 172800 s", Phone.Notifications[med.Id].Split(" from ")[0]);
            Assert.True(Phone.Run(() => new Database("Prescription").GetItems<Prescription>()).Single().hasReminder);

            // Clearing the frequency turns the switch off, and saving then cancels the
            // notification and clears hasReminder.
            Type(frequency, "");
            Assert.False(reminders.IsToggled);
            Tap(page.FindByName<Button>("saveBtn"));
            Assert.Empty(Phone.Notifications);
            Assert.False(Phone.Run(() => new Database("Prescription").GetItems<Prescription>()).Single().hasReminder);
            Assert.Equal(new[] { "Lisinopril  added", "Reminder has been saved", "Reminder has been deleted" }, Phone.Toasts);

            // Saving 30 schedules a reminder again. Updating the medication from the list must
            // keep hasReminder true, and deactivating it must cancel the notification.
            Type(frequency, "30");
            Tap(page.FindByName<Button>("saveBtn"));
            Phone.Run(() => page.Navigation.PopAsync());
            var list = Shown<MyPrescriptionsPage>();
            Select(list.FindByName<ListView>("MedCollection"), ViewModel(list).Prescriptions.Single());
            Tap(list.FindByName<Button>("UpdateBtn"));
            Assert.True(ViewModel(list).Prescriptions.Single().hasReminder);
            Assert.True(Phone.Run(() => new Database("Prescription").GetItems<Prescription>()).Single().hasReminder);
            Tap(Find<ImageButton>(Row(list.FindByName<ListView>("MedCollection"), ViewModel(list).Prescriptions.Single())));
            Assert.Empty(Phone.Notifications);
        }

        [Fact]
        public void EachFrequencyUnitGivesItsIntervalInSeconds()
        {
            var page = Reminder(out var med);
            Type(page.FindByName<Entry>("frequencyTxt"), "3");

            // Units 0 to 3 are weeks, days, hours and minutes; for example 3 weeks is 3 × 604800 =
            // 1814400 seconds.
            foreach (var (unit, seconds) in new[] { (0, 3 * 604800), (1, 3 * 86400), (2, 3 * 3600), (3, 3 * 60) })
            {
                Phone.Run(() => page.FindByName<Picker>("FrequencyType").SelectedIndex = unit);
                Tap(page.FindByName<Button>("saveBtn"));
                Assert.Contains($" every {seconds} s ", Phone.Notifications[med.Id]);
            }
            // A non-whole frequency schedules nothing and removes the notification saved in the
            // loop.
            Type(page.FindByName<Entry>("frequencyTxt"), "1.5");
            Tap(page.FindByName<Button>("saveBtn"));
            Assert.Empty(Phone.Notifications);
        }

        [Fact]
        public void SuggestionsAreLookedUpOnlyOnAOneCharacterChange()
        {
            var page = Open<MyPrescriptionsPage>(MenuItemType.MyPrescriptions);
            var name = page.FindByName<Entry>("PrescriptionDescription");

            Type(name, "P");
            Until(() => ViewModel(page).Drugs.Contains("Prednisone"), "the first suggestions");
            var first = ViewModel(page).Drugs;
            // Jumping from "P" to a whole word is more than a one-character change, so no lookup
            // runs. Deleting one character then looks up "Simvastati", which gives only
            // Simvastatin.
            Type(name, "Simvastatin");
            Type(name, "Simvastati");
            Until(() => ViewModel(page).Drugs.SequenceEqual(new[] { "Simvastatin" }), "the suggestion for the deletion");
            // The earlier list still holds the first result, so each lookup sets a new collection
            // rather than changing the old one.
            Assert.Contains("Prednisone", first);
        }

        [Fact]
        public void PrescriptionsFromTheProviderAreAddedToTheStoredOnesAsItsOwn()
        {
            // Both updates use Id 7, yet both are stored: provider entries are added, not
            // replaced, and the given Provider "x" becomes "ecw".
            Phone.Run(() =>
            {
                GetParagonData.start_UpdateMedListDB("[{\"Id\": 7, \"PrescriptionDescription\": \"Omeprazole\", \"Provider\": \"x\"}]");
                GetParagonData.start_UpdateMedListDB("[{\"Id\": 7, \"PrescriptionDescription\": \"Albuterol\"}]");
            });
            var stored = Phone.Run(() => new MyPrescriptionsViewModel()).Prescriptions;

            Assert.Equal(new[] { ("Omeprazole", "ecw"), ("Albuterol", "ecw") }, stored.Select(p => (p.PrescriptionDescription, p.Provider)));
            var page = Open<MyPrescriptionsPage>(MenuItemType.MyPrescriptions);
            Select(page.FindByName<ListView>("MedCollection"), ViewModel(page).Prescriptions[0]);
            // A provider entry shows today's date in the update form.
            Assert.Equal(("Omeprazole", DateTime.Today), (page.FindByName<Entry>("UpdatePrescriptionDescription").Text, page.FindByName<DatePicker>("UpdatePrescriptionDate").Date));
        }
    }
}
