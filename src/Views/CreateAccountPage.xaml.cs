/*
 * Collects a person's name, date of birth and SSN digits to look for an existing record. Each time
 * the page appears, a yes/no alert records in `answer` whether the person has visited before, and
 * shows either the last-four field or the full-SSN field. The button handler turns the chosen
 * field into a last-four integer and passes it to `GetParagonData.start_getMatchAsync` with the
 * last name and date. A match opens `MyProfile` modally, and each outcome shows a toast.
 */
using System;
using ElvaRa.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElvaRa.Controls;
using Microsoft.AppCenter.Analytics;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccountPage : ContentPage
    {
        /// <summary>
        /// False until the alert is answered. It is read later by the button handler to decide
        /// which SSN field to use.
        /// </summary>
        bool answer;

        public CreateAccountPage()
        {
            InitializeComponent();

            // Moves focus along the form: first name, then last name, then date. Choosing a date
            // moves focus to the last-four container.
            FNameText.Completed += (s, e) =>
                {
                    this.LNameText.Focus();
                };
            LNameText.Completed += (s, e) =>
                {
                    this.DOBText.Focus();
                };
            DOBText.DateSelected += (s, e) =>
                {
                    this.Last4SSN.Focus();
                };
        }

        protected override void OnAppearing()
        {
            Analytics.TrackEvent("Create Account Page Visited");
            // Not awaited, so `base.OnAppearing` runs while the alert is still open.
            OnAlertYesNoClicked();
            base.OnAppearing();
        }

        async void OnAlertYesNoClicked()
        {
            answer = await DisplayAlert("Question?",
                "Have you ever been to the elvara or any of it's afiliates?", "Yes", "No");
            if (answer)
            {
                Last4SSN.IsVisible = true;
                FullSSN.IsVisible = false;
                // Added on each call, alongside any handlers added by earlier appearances of the
                // page.
                DOBText.Unfocused += (s, e) =>
                {
                    this.SSNText.Focus();
                };
            }

            else
            {
                Last4SSN.IsVisible = false;
                FullSSN.IsVisible = true;
                DOBText.Unfocused += (s, e) =>
                {
                    this.FullSSNText.Focus();
                };
            }
        }
        private async void Button_ClickedAsync(object sender, EventArgs e)
        {
            // Passes if either field has text, but each branch reads only its own field. For
            // example, if `answer` is true and `SSNText` is null, TryParse fails and the handler
            // returns.
            if (SSNText.Text != null || FullSSNText.Text != null)
            {
                if (answer)
                {
                    // The number drops leading zeros ("0123" becomes 123); text that isn't a
                    // number can't form a last four, so the tap does nothing.
                    if (!int.TryParse(SSNText.Text, out int ssn))
                    {
                        return;
                    }
                    // The date is passed as `DOBText.Date`, with its time part included.
                    bool isMatched = await GetParagonData.start_getMatchAsync(LNameText.Text, DOBText.Date, ssn);

                    if (isMatched)
                    {
                        // Not awaited, so the toast shows at once.
                        Navigation.PushModalAsync(new MyProfile(true));
                        DependencyService.Get<IToastMessage>().LongAlert("Match Found!");
                    }
                    else
                    {
                        DependencyService.Get<IToastMessage>().LongAlert("No Match Found");

                    }
                }
                else
                {
                    int length = FullSSNText.Text?.Length ?? 0;
                    if (length < 4)
                    {
                        // Fewer than four digits, or none, can't form a last four, so the tap does
                        // nothing and shows no toast.
                        return;
                    }
                    // For "123456789", the length is 9, so this takes Substring(5, 4), giving
                    // "6789", which parses to 6789.
                    string lastFour = FullSSNText.Text.Substring(length - 4, 4);
                    if (!int.TryParse(lastFour, out int ssn))
                    {
                        return;
                    }
                    bool isMatched = await GetParagonData.start_getMatchAsync(LNameText.Text, DOBText.Date, ssn);
                    if (isMatched)
                    {
                        Navigation.PushModalAsync(new MyProfile(true));
                        DependencyService.Get<IToastMessage>().LongAlert("Match Found!");
                    }
                    else
                    {
                        DependencyService.Get<IToastMessage>().LongAlert("No Match Found");

                    }
                }
            }
        }
    }
}
