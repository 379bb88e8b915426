/*
 * Drives a star-rating survey form: choosing a reason looks up the newest incomplete local Survey
 * row for it, and submitresults sends the rating, comments and reason to the remote service. On
 * success it marks matching local surveys complete, lowers the stored SurveyCount preference and
 * shows an overlay; on failure it shows a toast. Both paths open the local "RALVEVAN" database
 * into the static db field, which is shared by every instance.
 */
using System;
using ElvaRa.Controls;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ElvaRa.ViewModels
{
    public class StarRatingViewModel : BaseViewModel
    {
        public bool OverlayVisible { get; set; }
        public static Database db;

        private Survey selectedSurvey;
        public Survey SelectedSurvey
        {
            get
            {
                return selectedSurvey;
            }
            set
            {
                selectedSurvey = value;
                OnPropertyChanged("SelectedSurvey");
            }
        }

        private string selectedReasonType;
        public string SelectedReasonType
        {
            get
            {
                return selectedReasonType;
            }
            set
            {
                selectedReasonType = value;
                OnPropertyChanged("SelectedReasonType");
            }
        }

        private DateTime? selectedDate;
        public DateTime? SelectedDate
        {
            get
            {
                return selectedDate;
            }
            set
            {
                selectedDate = value;
                OnPropertyChanged("SelectedDate");
            }
        }

        

        private string selectedReason;
        public string SelectedReason
        {
            get
            {
                return selectedReason;
            }
            set
            {
                selectedReason = value;
                db = new Database("RALVEVAN");
                db.CreateTable<Survey>();
                // The reason is quoted through SqlEscape, so a reason such as it's late becomes
                // 'it''s late' inside the query text.
                var surveys = db.Query<Survey>("Select * from Survey Where Complete = 0 and Reason = '" + SqlEscape(selectedReason) + "' Order By TimeReceived desc");
                // The newest incomplete survey for this reason is picked and its received time
                // becomes the send date; with none, both stay unset.
                if (surveys.Count > 0)
                {
                    SelectedSurvey = surveys[0];
                    SelectedDate = surveys[0].TimeReceived;
                }
                OnPropertyChanged("SelectedReason");
            }
        }

        private int selectedRating;
        public int SelectedRating
        {
            get
            {
                return selectedRating;
            }
            set
            {
                selectedRating = value;
                OnPropertyChanged("SelectedRating");
            }
        }


        /// <summary>
        /// Lowercase and without change notice; read as it stands when the survey is submitted.
        /// </summary>
        public string selectedComments { get; set; }

        //Commands
        public Command SubmitResults { get; set; }


        /// <summary>
        /// The command wraps submitresults without awaiting, so the returned task is not observed.
        /// </summary>
        public StarRatingViewModel()
        {
            //Commands
            SubmitResults = new Command(() => submitresults());

        }

        /// <summary>
        /// Doubles every single quote for use inside a SQL string literal; null becomes an empty
        /// string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// The work runs on a background thread via Task.Run; callers that await the returned task
        /// wait for the submit and its follow-up steps.
        /// </summary>
        public System.Threading.Tasks.Task submitresults()
        {
            return System.Threading.Tasks.Task.Run(async () =>
            {
                // Snapshot of the form at submit time; the completion date is the device's local
                // clock.
                SurveySubmission results = new SurveySubmission
                {
                    Comments = selectedComments,
                    Rating = SelectedRating,
                    Reason = SelectedReason,
                    SurveyCompletedDate = DateTime.Now,
                    SurveySendDate = SelectedDate,
                    ReasonType = selectedReasonType
                };

                if(await GetParagonData.start_SubmitSurveyRating(results))
                {
                    db = new Database("RALVEVAN");
                    db.CreateTable<Survey>();
                    try
                    {
                        // Marks every survey with this reason and reason type complete, not only
                        // SelectedSurvey; an error here is swallowed so the count and overlay
                        // below still run.
                        db.Query<Survey>("Update Survey set Complete = 1 where Reason = '" + SqlEscape(results.Reason) + "' and ReasonType = '" + SqlEscape(results.ReasonType) + "'");
                    }
                    catch (Exception) { }

                    var surveycount = Preferences.Get("SurveyCount", 0);
                    // Lowers the pending-survey count by one, for example from 2 to 1.
                    Preferences.Set("SurveyCount", surveycount - 1);

                    OverlayVisible = true;
                    // Raised from the background thread, since OverlayVisible has no notifying
                    // setter.
                    OnPropertyChanged("OverlayVisible");
                } else
                {
                    // The toast is shown on the main thread because this code runs on a pool
                    // thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<IToastMessage>().LongAlert("There was an issue submitting your results. Please try again later.");
                    });
                }
            });
        }

    }
}
