/*
 * Lets the user turn on or off a repeating reminder for the prescription set as the page's
 * BindingContext. The constructor opens the "Prescription" database and makes sure its table
 * exists before the XAML loads. Typing in the frequency box flips the switch. Saving reads the
 * switch and the frequency, stores hasReminder on the active row with the bound Id, and then
 * schedules or cancels a local notification keyed by that same Id.
 */
using System;
using System.Linq;
using ElvaRa.Controls;
using ElvaRa.Helpers;
using ElvaRa.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedReminder : ContentPage
    {
        /// <summary>
        /// Shared by the constructor and SaveButton_Clicked, which reads and saves rows through it.
        /// </summary>
        private readonly Database database;
        public MedReminder()
        {
            database = new Database("Prescription");
            database.CreateTable<Prescription>();
            InitializeComponent();
        }

        /// <summary>
        /// Switch on with a whole-number frequency schedules a repeating reminder; any other state,
        /// including switch on with an empty box or text that is not a whole number, cancels it.
        /// </summary>
        void SaveButton_Clicked(object sender, EventArgs e)
        {
           if (NoteSwitch.IsToggled == true && int.TryParse(frequencyTxt.Text, out int frequency))
           {
                int Interval = 0;
                // Converts the frequency to seconds by unit: 2 with index 1 gives 2 * 24 * 3600 =
                // 172800. Any other index, including -1 when nothing is picked, leaves Interval at
                // 0.
                switch (FrequencyType.SelectedIndex)
                {
                    case 0:
                        Interval = frequency * 7 * 24 * 3600;
                        break;

                    case 1:
                        Interval = frequency * 24 * 3600;
                        break;

                    case 2:
                        Interval = frequency * 3600;
                        break;

                    case 3:
                        Interval = frequency * 60;
                        break;
                }

                database.CreateTable<Prescription>();
                // Matches only an active row, so the bound Id selects the record whose flag is
                // saved.
                var prescription = database
                    .Query<Prescription>("Select * from Prescription where IsActive = 1 and Id = " + ((Prescription)BindingContext).Id)
                    .FirstOrDefault();

                prescription.hasReminder = NoteSwitch.IsToggled;
                database.SaveItem(prescription);

               // The bound Id serves as the notification id, so the Cancel below can find and
               // remove this reminder.
               DependencyService.Get<ILocalNotifications>().Show("ElvaRa Presciption Reminder", "It is time to take " + ((Prescription)BindingContext).PrescriptionDescription + " " + ((Prescription)BindingContext).PrescriptionStrength, ((Prescription)BindingContext).Id, DateTime.Now, Interval);
               DependencyService.Get<IToastMessage>().LongAlert("Reminder has been saved");
           }
           else
           {
               database.CreateTable<Prescription>();
               var prescription = database
                   .Query<Prescription>("Select * from Prescription where IsActive = 1 and Id = " + ((Prescription)BindingContext).Id)
                   .FirstOrDefault();

               prescription.hasReminder = NoteSwitch.IsToggled;
               database.SaveItem(prescription);

               DependencyService.Get<ILocalNotifications>().Cancel(((Prescription)BindingContext).Id);

               DependencyService.Get<IToastMessage>().LongAlert("Reminder has been deleted");
           }
        }

        void FrequencyTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any non-empty text, even text that is not a number, turns the switch on.
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                NoteSwitch.IsToggled = true;
            }
            else 
            {
                NoteSwitch.IsToggled = false;
            }

        }
    }
}
