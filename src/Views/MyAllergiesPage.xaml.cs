/*
 * Code-behind for a page that lists allergies and has two overlay forms, one for adding an entry
 * and one for editing a selected entry. Selecting a row copies its fields into the edit form and
 * opens that overlay. Each save handler builds an Allergy from the form's text, passes it to a
 * view-model command, closes the overlay, shows a toast and clears the fields. The page opacity is
 * shared between the overlays: opening one sets it to .5 and closing it sets it back to 1.
 */
using System;
using System.Linq;

using Microsoft.AppCenter.Analytics;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using AiForms.Renderers;

using ElvaRa.Controls;
using ElvaRa.ViewModels;
using ElvaRa.Models;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAllergiesPage : ContentPage
    {
        public MyAllergiesPage()
        {
            InitializeComponent();

            // Clearing SelectedItem at the end raises ItemSelected again with null, which the null
            // check ignores. It also lets the same row be tapped again.
            MedCollection.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    var cItem = (Allergy)e.SelectedItem;

                    UpdatePrescriptionId.Text = cItem.Id.ToString();
                    UpdatePrescriptionDescription.Text = cItem.Name;
                    UpdatePrescriptionStrength.Text = cItem.Reaction;
                    UpdatePrescriptionInstructions.Text = cItem.Treatment;

                    // The add overlay is closed first, so at most one overlay shows over the
                    // dimmed page.
                    if (Overlay.IsVisible)
                    {
                        Overlay.IsVisible = false;
                        WholeView.Opacity = 1;
                    }

                    UpdateOverlay.IsVisible = true;
                    WholeView.Opacity = .5;

                    MedCollection.SelectedItem = null;
                }
            };
        }

        protected override void OnAppearing()
        {
            Analytics.TrackEvent("My Allergies Page Visited");
            // Relies on BindingContext already being a MyAllergiesViewModel. When the list is
            // empty, the add form opens automatically.
            if (((MyAllergiesViewModel)BindingContext).Allergies.Count <= 0)
            {
                Overlay.IsVisible = true;
                WholeView.Opacity = .5;
            }

            base.OnAppearing();
        }

        void RemoveFromList(System.Object sender, System.EventArgs e)
        {
            // Each row's button carries that row's Allergy as its BindingContext.
            Allergy cItem = (Allergy)((ImageButton)sender).BindingContext;
            ((MyAllergiesViewModel)BindingContext).InActivateMed.Execute(cItem);
        }
        void SaveMed(System.Object sender, System.EventArgs e)
        {
            // The new entry gets Id 0, while the update form sends the Id taken from the selected
            // row.
            Allergy allergy = new Allergy
            {
                IsActive = true,
                Id = 0,
                Reaction = PrescriptionStrength.Text,
                Treatment = PrescriptionInstructions.Text,
                Name = PrescriptionDescription.Text
            };

            ((MyAllergiesViewModel)BindingContext).AddMed.Execute(allergy);

            Overlay.IsVisible = false;
            WholeView.Opacity = 1;

            // The toast reads the description before the fields are cleared below, so this order
            // matters.
            DependencyService.Get<IToastMessage>().ShortAlert(PrescriptionDescription.Text + " added");

            PrescriptionStrength.Text = null;
            PrescriptionInstructions.Text = null;
            PrescriptionDescription.Text = null;

        }

        void UpdateMed(System.Object sender, System.EventArgs e)
        {
            Allergy allergy = new Allergy
            {
                IsActive = true,
                Id = Convert.ToInt32(UpdatePrescriptionId.Text),
                Reaction = UpdatePrescriptionStrength.Text,
                Treatment = UpdatePrescriptionInstructions.Text,
                Name = UpdatePrescriptionDescription.Text
            };

            ((MyAllergiesViewModel)BindingContext).UpdateMed.Execute(allergy);

            UpdateOverlay.IsVisible = false;
            WholeView.Opacity = 1;

            DependencyService.Get<IToastMessage>().ShortAlert(UpdatePrescriptionDescription.Text + " updated");

            UpdatePrescriptionId.Text = "0";
            UpdatePrescriptionStrength.Text = null;
            UpdatePrescriptionInstructions.Text = null;
            UpdatePrescriptionDescription.Text = null;
        }

        MainPage RootPage
        {
            get { return Application.Current.MainPage as MainPage; }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true cancels the default back navigation and opens the root page's menu
            // instead.
            RootPage.IsPresented = true;
            return true;
        }

        void AddButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // The same button both opens and closes the add form.
            if (Overlay.IsVisible)
            {
                Overlay.IsVisible = false;
                WholeView.Opacity = 1;
            } else
            {
                Overlay.IsVisible = true;
                WholeView.Opacity = .5;
            }
        }

        /// <summary>
        /// Discards the edits without calling the view model and resets the form as UpdateMed does.
        /// </summary>
        void DismissUpdateButton_Clicked(System.Object sender, System.EventArgs e)
        {
            UpdateOverlay.IsVisible = false;
            WholeView.Opacity = 1;
            UpdatePrescriptionId.Text = "0";
            UpdatePrescriptionStrength.Text = null;
            UpdatePrescriptionInstructions.Text = null;
            UpdatePrescriptionDescription.Text = null;
        }
    }
}
