/*
 * Enumerates the kinds of menu entries, each naming a destination such as the call log, floor map,
 * self-service account actions or a survey.
 */
#region Usings
using SQLite;
#endregion

namespace ElvaRa.Models
{
    public enum MenuItemType
    {
        /// <summary>
        /// Welcome is the first member, so it is the zero default of any unset MenuItemType.
        /// </summary>
        Welcome,
        CallLog,
        FloorMap,
        Locations,
        Car,
        Section,
        Book,
        DesktopWeb,
        Feedback,
        ExternalURL,
        MyPrescriptions,
        MyProfile,
        VirtualTour,
        MomBaby,
        Portal,
        KidsPortal,
        SelfServiceReset,
        SelfServiceAccount,
        SelfServiceUnlock,
        Careers,
        CorpDir,
        Allergies,
        WaitTimes,
        MyHealthProfileAboutPage,
        Settings,
        MyPharmacy,
        SurgeryTracker,
        Events,
        Providers,
        Survey
    }
      
}
