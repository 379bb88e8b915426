/*
 * Code-behind for a prescriptions page with two overlay forms: one adds a medication (Overlay) and
 * one edits a selected entry (UpdateOverlay). Selecting a list card copies its fields into the
 * edit form. The save and update handlers each build a Prescription from their form, run a
 * view-model command with it, hide the overlay and reset the form. Typing in the add form's
 * description entry fetches drug-name suggestions while online, and picking one fills the
 * description. Whenever an overlay shows, WholeView is dimmed to .5 opacity, and it goes back to 1
 * when the overlay hides. Every handler casts BindingContext to MyPrescriptionsViewModel, so the
 * page needs that view model set.
 */
using ElvaRa.Controls;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.Services;
using ElvaRa.ViewModels;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyPrescriptionsPage : ContentPage
    {
        public MyPrescriptionsPage()
        {
            // The named controls exist only after this call, so every handler below must be
            // attached after it.
            InitializeComponent();
            MedCollection.ItemSelected += delegate(object sender, SelectedItemChangedEventArgs e)
            {
                if(e.SelectedItem != null)
                {
                    Prescription med = (Prescription)e.SelectedItem;
                    // The Id is kept as text in the edit form, and UpdateMed converts it back with
                    // Convert.ToInt32.
                    UpdatePrescriptionId.Text = med.Id.ToString();
                    UpdatePrescriptionDescription.Text = med.PrescriptionDescription;
                    // PrescriptionDate is nullable; an entry with no date shows today's, as the
                    // reset form does.
                    UpdatePrescriptionDate.Date = med.PrescriptionDate ?? DateTime.Now;
                    UpdatePrescriptionStrength.Text = med.PrescriptionStrength;
                    UpdatePrescriptionInstructions.Text = med.PrescriptionInstructions;
                    UpdatePrescriptionRefills.Text = med.PrescriptionRefills;
                    // Only one overlay is open at a time: an open add overlay is closed before the
                    // edit overlay is shown.
                    if (Overlay.IsVisible)
                    {
                        Overlay.IsVisible = false;
                        WholeView.Opacity = 1;
                    }
                    UpdateOverlay.IsVisible = true;
                    WholeView.Opacity = .5;
                    // Clearing the selection lets the same card be opened again; setting it to
                    // null raises ItemSelected again, which the null check skips.
                    MedCollection.SelectedItem = null;
                }
            };
            // These three handlers move focus through the add form in order: date, strength,
            // instructions, then refills.
            PrescriptionDate.DateSelected += delegate
            {
                PrescriptionStrength.Focus();
            };
            PrescriptionStrength.Completed += delegate
            {
                PrescriptionInstructions.Focus();
            };
            PrescriptionInstructions.Completed += delegate
            {
                PrescriptionRefills.Focus();
            };
            DrugListView.ItemSelected += delegate(object sender, SelectedItemChangedEventArgs e)
            {
                // ItemSelected also fires when the selection is cleared, with a null SelectedItem,
                // which is skipped.
                if (e.SelectedItem != null)
                {
                    // The suggestion items are the strings passed to UpdateSearchList, so ToString
                    // gives the drug name, which is copied into the description entry.
                    PrescriptionDescription.Text = e.SelectedItem.ToString();
                    DrugListView.IsVisible = false;
                }
            };
        }

        protected override void OnAppearing()
        {
            Analytics.TrackEvent("My Medications Page Visited");
            var bc = (MyPrescriptionsViewModel)BindingContext;
            // The list is reloaded on every appearance; if it comes back empty, the add overlay
            // opens at once so the user starts by adding a medication.
            bc.RepopulateList.Execute(null);
            if (bc.Prescriptions.Count <= 0)
            {
                Overlay.IsVisible = true;
                WholeView.Opacity = .5;
            }
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Clearing the add description leaves a null new value, which
            // PrescriptionDescription_TextChanged's branches do not look up.
            PrescriptionDescription.Text = null;
            UpdatePrescriptionDescription.Text = null;
            base.OnDisappearing();
        }

        void SetupReminders(System.Object sender, System.EventArgs e)
        {
            // The button's BindingContext is taken as the Prescription shown in its row, and the
            // reminder page is given that same object.
            Prescription med = (Prescription)((Button)sender).BindingContext;
            MedReminder myReminder = new MedReminder();
            myReminder.BindingContext = med;
            // PushAsync is not awaited, so this handler returns while navigation continues.
            Navigation.PushAsync(myReminder);
        }

        void RemoveFromList(object sender, System.EventArgs e)
        {
            // Removal is ignored while either overlay is open, so the dimmed list behind a form
            // stays unchanged.
            if (!Overlay.IsVisible && !UpdateOverlay.IsVisible)
            {
                Prescription med = (Prescription)((ImageButton)sender).BindingContext;
                ((MyPrescriptionsViewModel)BindingContext).InActivateMed.Execute(med);
            }

        }

        void SaveMed(System.Object sender, System.EventArgs e)
        {
            // Id is 0 here, whereas UpdateMed sends the selected entry's Id. Provider and status
            // are fixed values, and every field the form lacks is set to null.
            Prescription med = new Prescription
            {
                IsActive = true,
                Id = 0,
                PrescriptionRefills = PrescriptionRefills.Text,
                PrescriptionStrength = PrescriptionStrength.Text,
                PrescriptionDate = PrescriptionDate.Date,
                PrescriptionInstructions = PrescriptionInstructions.Text,
                PrescriptionDescription = PrescriptionDescription.Text,
                Provider = "Self",
                PrescriptionStatus = "Taking",
                PrescriptionDaysSupply = null,
                NDCCode = null,
                PrescriptionFormulation = null,
                PrescriptionFrequency = null,
                PullDate = null,
                PrescriptionRoute = null,
                PrescriptionQuantity = null
            };
            ((MyPrescriptionsViewModel)BindingContext).AddMed.Execute(med);
            Overlay.IsVisible = false;
            WholeView.Opacity = 1;
            // The toast reads the entries before they are cleared below, so it has to stay ahead
            // of the reset.
            DependencyService.Get<IToastMessage>().ShortAlert($"{PrescriptionDescription.Text} {PrescriptionStrength.Text} added");
            PrescriptionRefills.Text = null;
            PrescriptionStrength.Text = null;
            // DatePicker.Date is a non-nullable DateTime, so the reset uses today's date, not
            // null.
            PrescriptionDate.Date = DateTime.Now;
            PrescriptionInstructions.Text = null;
            PrescriptionDescription.Text = null;
        }

        void UpdateMed(object sender, System.EventArgs e)
        {
            Prescription med = new Prescription
            {
                IsActive = true,
                Id = Convert.ToInt32(UpdatePrescriptionId.Text),
                PrescriptionRefills = UpdatePrescriptionRefills.Text,
                PrescriptionStrength = UpdatePrescriptionStrength.Text,
                PrescriptionDate = UpdatePrescriptionDate.Date,
                PrescriptionInstructions = UpdatePrescriptionInstructions.Text,
                PrescriptionDescription = UpdatePrescriptionDescription.Text,
                Provider = "Self",
                PrescriptionStatus = "Taking",
                PrescriptionDaysSupply = null,
                NDCCode = null,
                PrescriptionFormulation = null,
                PrescriptionFrequency = null,
                PullDate = null,
                PrescriptionRoute = null,
                PrescriptionQuantity = null
            };
            ((MyPrescriptionsViewModel)BindingContext).UpdateMed.Execute(med);
            UpdateOverlay.IsVisible = false;
            WholeView.Opacity = 1;
            // As in SaveMed, the message is built before the fields are cleared.
            DependencyService.Get<IToastMessage>().ShortAlert($"{UpdatePrescriptionDescription.Text} {UpdatePrescriptionStrength.Text} updated");
            // The reset matches DismissUpdateButton_Clicked, so the edit form is blank whether it
            // was saved or dismissed.
            UpdatePrescriptionId.Text = "0";
            UpdatePrescriptionRefills.Text = null;
            UpdatePrescriptionStrength.Text = null;
            UpdatePrescriptionDate.Date = DateTime.Now;
            UpdatePrescriptionInstructions.Text = null;
            UpdatePrescriptionDescription.Text = null;
        }

        void Refill(object sender, System.EventArgs e)
        {
            // Refill only shows a long toast and changes no data.
            DependencyService.Get<IToastMessage>().LongAlert("Feature Not Yet Supported");
        }

        /// <summary>
        /// RootPage is null when the application's MainPage is not a MainPage.
        /// </summary>
        private MainPage RootPage => Application.Current.MainPage as MainPage;
        protected override bool OnBackButtonPressed()
        {
            // The back button sets IsPresented on the root page, and returning true stops the
            // default back navigation.
            RootPage.IsPresented = true;
            return true;
        }
        /// <summary>
        /// Toggles the add overlay; the page dim follows it in both directions.
        /// </summary>
        private void AddButton_Clicked(object sender, EventArgs e)
        {
            if (Overlay.IsVisible)
            {
                Overlay.IsVisible = false;
                WholeView.Opacity = 1;
            }
            else
            {
                Overlay.IsVisible = true;
                WholeView.Opacity = .5;
            }
        }

        /// <summary>
        /// Closes the edit overlay without saving and resets the edit form.
        /// </summary>
        private void DismissUpdateButton_Clicked(object sender, EventArgs e)
        {
            UpdateOverlay.IsVisible = false;
            WholeView.Opacity = 1;
            UpdatePrescriptionId.Text = "0";
            UpdatePrescriptionRefills.Text = null;
            UpdatePrescriptionStrength.Text = null;
            UpdatePrescriptionDate.Date = DateTime.Now;
            UpdatePrescriptionInstructions.Text = null;
            UpdatePrescriptionDescription.Text = null;
        }

        /// <summary>
        /// The handler is async void because it is an event handler. Lookups happen only when
        /// Connectivity reports internet access.
        /// </summary>
        private async void PrescriptionDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (e.OldTextValue != null && e.NewTextValue != null)
                {
                    // Only single-character edits trigger a lookup. For example, "asp" to "aspi"
                    // (3 to 4) or back (4 to 3) searches. A paste, or a jump from "as" to
                    // "aspirin" (2 to 7), does not.
                    if (e.NewTextValue.Length == (e.OldTextValue.Length + 1) || e.NewTextValue.Length == (e.OldTextValue.Length - 1))
                    {
                        // Suggestions are shown only when the lookup returns results; an empty
                        // or failed lookup leaves the previous list and its visibility as they were.
                        List<string> results = await GetParagonData.start_getDrugList(e.NewTextValue);
                        if (results != null && results.Count > 0)
                        {
                            ((MyPrescriptionsViewModel)BindingContext).UpdateSearchList.Execute(results);
                            DrugListView.IsVisible = true;
                        }

                    }
                }
                else if (e.OldTextValue == null)
                {
                    List<string> results = await GetParagonData.start_getDrugList(e.NewTextValue);
                    if (results != null && results.Count > 0)
                    {
                        ((MyPrescriptionsViewModel)BindingContext).UpdateSearchList.Execute(results);
                        DrugListView.IsVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Suggestions are hidden whenever the description entry loses focus.
        /// </summary>
        private void PrescriptionDescription_Unfocused(object sender, FocusEventArgs e)
        {
            DrugListView.IsVisible = false;
        }
    }
}
