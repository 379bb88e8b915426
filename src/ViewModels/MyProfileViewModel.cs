/*
 * Builds the fixed lookup lists that a profile screen can bind to: sex, race, marital status,
 * phone type and state. Each entry pairs a display Name with a ParagonName and a numeric
 * ParagonID, and is tagged with a CodeType. The constructor then opens a local database and reads
 * the stored Profile rows. For each row it replaces Profile, joins the three phone parts into
 * concatphone, and resolves the selected sex, race, marital status and state by matching the row's
 * codes against ParagonID. The lists must exist before that loop runs, because the lookups search
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ElvaRa.Helpers;
using ElvaRa.Models;
using Xamarin.Forms;

namespace ElvaRa.ViewModels
{
    /// <summary>
    /// All state is set once, in the constructor. These are auto-properties, so assigning them
    /// later raises no change notification from their own setters.
    /// </summary>
    class MyProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// Assigned only in the constructor and kept for the view model's lifetime. In this class
        /// it is used only to load the profile.
        /// </summary>
        readonly Database database;
		/// <summary>
		/// The lookup lists are built once and never refilled here. Their order is the order a
		/// bound view lists them.
		/// </summary>
		public ObservableCollection<LookUpCodes> Sexes { get; set; }
		public ObservableCollection<LookUpCodes> Races { get; set; }
		public ObservableCollection<LookUpCodes> MaritalStatuses { get; set; }
		public ObservableCollection<LookUpCodes> PhoneTypes { get; set; }
		public ObservableCollection<LookUpCodes> States { get; set; }
        /// <summary>
        /// Holds the same instance that sits in Sexes, not a copy, so a control bound to Sexes can
        /// match it by reference. It is null when no profile row was found or when sex_cd matches
        /// no ParagonID.
        /// </summary>
        public LookUpCodes sexindex { get; set; }
        public LookUpCodes maritalindex { get; set; }
        public LookUpCodes raceindex { get; set; }
        public LookUpCodes stateindex { get; set; }
        /// <summary>
        /// A plain List rather than an ObservableCollection, so adding items later would not notify
        /// bound views.
        /// </summary>
        public List<string> contactList { get; set; }
        /// <summary>
        /// Joins area code, exchange and local number with no separators. For example, "555" +
        /// "123" + "4567" gives "5551234567". A null part concatenates as an empty string.
        /// </summary>
        public string concatphone { get; set; }
		/// <summary>
		/// Never null once the constructor returns. It holds either the last stored row or a new
		/// empty Profile.
		/// </summary>
		public Profile Profile { get; set; }

        /// <summary>
        /// Order matters here: the lists first, then the database read, because each stored code is
        /// resolved against the lists.
        /// </summary>
        public MyProfileViewModel()
        {
			
			// Name is the text for display and ParagonName is a separate label, and the two can
			// differ. Here "Prefer Not to Answer" pairs with "Patient Refused". Matching against
			// the profile uses only ParagonID.
			Sexes = new ObservableCollection<LookUpCodes>
			{
			 new LookUpCodes { Name = "Male", ParagonName = "Male", ParagonID=2303, CodeType = CodeType.Sex },
			 new LookUpCodes { Name = "Female", ParagonName = "Female", ParagonID=2304, CodeType = CodeType.Sex },       
			 new LookUpCodes { Name = "Prefer Not to Answer", ParagonName = "Patient Refused", ParagonID=25078, CodeType = CodeType.Sex },
			 new LookUpCodes { Name = "Unknown", ParagonName = "Unknown", ParagonID=2318, CodeType = CodeType.Sex }
			};

			// Only ParagonID is compared against rac_cd, so the Name text, including any trailing
			// spaces, has no effect on which entry is selected.
			Races = new ObservableCollection<LookUpCodes> {
				new LookUpCodes { Name = "Asian", ParagonName = "ASIAN", ParagonID=21500, CodeType = CodeType.Race },
				new LookUpCodes { Name = "Black", ParagonName = "BLACK", ParagonID=25891, CodeType = CodeType.Race },
				new LookUpCodes { Name = "Multiracial", ParagonName = "MULTIRACIAL", ParagonID=21503, CodeType = CodeType.Race },
				new LookUpCodes { Name = "Native Hawaiian/Other Pacific Islander  ", ParagonName = "NATIVE_HAWAIIAN", ParagonID=25892, CodeType = CodeType.Race },
				new LookUpCodes { Name = "Native American", ParagonName = "NATIVE AMERICAN", ParagonID=21504, CodeType = CodeType.Race },
				new LookUpCodes { Name = "Caucasian", ParagonName = "CAUCASIAN", ParagonID=21501, CodeType = CodeType.Race },
				new LookUpCodes { Name = "American Indian or Alaska Native", ParagonName = "AMERICAN_INDIAN", ParagonID=25890, CodeType = CodeType.Race },
				new LookUpCodes { Name = "Hispanic/Latino", ParagonName = "HISPANIC/LATINO", ParagonID=21502, CodeType = CodeType.Race },
				new LookUpCodes { Name = "White", ParagonName = "WHITE", ParagonID=25893, CodeType = CodeType.Race },
				new LookUpCodes { Name = "African American", ParagonName = "AFRICAN AMERICAN", ParagonID=21499, CodeType = CodeType.Race },
				new LookUpCodes { Name = "Other Race", ParagonName = "OTHER RACE", ParagonID=25936, CodeType = CodeType.Race },
				new LookUpCodes { Name = "Unknown", ParagonName = "UNKNOWN", ParagonID=21505, CodeType = CodeType.Race },
				new LookUpCodes { Name = "Prefer Not to Answer", ParagonName = "PATIENT_REFUSED", ParagonID=24635, CodeType = CodeType.Race }
				};

			// The entries are in display order, not ParagonID order.
			MaritalStatuses = new ObservableCollection<LookUpCodes> {
				new LookUpCodes { Name = "Single", ParagonName = "Single", ParagonID= 2300,  CodeType = CodeType.MaritalStatus},
				new LookUpCodes { Name = "Married", ParagonName = "Married", ParagonID= 2297,  CodeType = CodeType.MaritalStatus},
				new LookUpCodes { Name = "Legally Separated", ParagonName = "Legally Separated", ParagonID= 2299,  CodeType = CodeType.MaritalStatus},
				new LookUpCodes { Name = "Divorced", ParagonName = "Divorced", ParagonID= 2298,  CodeType = CodeType.MaritalStatus},
				new LookUpCodes { Name = "Widow, Widower", ParagonName = "Widow, Widower", ParagonID= 2302,  CodeType = CodeType.MaritalStatus},
				new LookUpCodes { Name = "Life Partner", ParagonName = "Life Partner", ParagonID= 16110,  CodeType = CodeType.MaritalStatus},
				new LookUpCodes { Name = "Common Law", ParagonName = "Common Law", ParagonID= 2301,  CodeType = CodeType.MaritalStatus}
				
			   };

			// No field on the profile is matched against this list in the constructor, so no phone
			// type is preselected here.
			PhoneTypes = new ObservableCollection<LookUpCodes> {
				new LookUpCodes { Name = "Work", ParagonName = "Work Telephone Number", ParagonID = 2293, CodeType = CodeType.PhoneType },
				new LookUpCodes { Name = "Cell", ParagonName = "Mobile or Cellular Telephone Number", ParagonID= 22501, CodeType = CodeType.PhoneType },
				new LookUpCodes { Name = "Home", ParagonName = "Home Telephone Number", ParagonID= 2292, CodeType = CodeType.PhoneType },
				};

			// The list is not alphabetical and mixes US states, Canadian provinces, territories
			// and a "__" entry. Lookup goes through FirstOrDefault, so if two entries ever shared
			// a ParagonID, the earlier one would be picked.
			States = new ObservableCollection<LookUpCodes> {
				new LookUpCodes { Name = "NY", ParagonName = "NEW YORK", ParagonID = 1995, CodeType = CodeType.State },
				new LookUpCodes { Name = "OH", ParagonName = "OHIO", ParagonID = 1996, CodeType = CodeType.State },
				new LookUpCodes { Name = "OK", ParagonName = "OKLAHOMA", ParagonID = 1997, CodeType = CodeType.State },
				new LookUpCodes { Name = "ON", ParagonName = "ONTARIO", ParagonID = 1998, CodeType = CodeType.State },
				new LookUpCodes { Name = "OR", ParagonName = "OREGON", ParagonID = 1999, CodeType = CodeType.State },
				new LookUpCodes { Name = "PA", ParagonName = "PENNSYLVANIA", ParagonID = 2000, CodeType = CodeType.State },
				new LookUpCodes { Name = "PE", ParagonName = "PRINCE EDWARD ISLAND", ParagonID = 2001, CodeType = CodeType.State },
				new LookUpCodes { Name = "PR", ParagonName = "PUERTO RICO", ParagonID = 2002, CodeType = CodeType.State },
				new LookUpCodes { Name = "QC", ParagonName = "QUEBEC", ParagonID = 2003, CodeType = CodeType.State },
				new LookUpCodes { Name = "RI", ParagonName = "RHODE ISLAND", ParagonID = 2004, CodeType = CodeType.State },
				new LookUpCodes { Name = "SC", ParagonName = "SOUTH CAROLINA", ParagonID = 2005, CodeType = CodeType.State },
				new LookUpCodes { Name = "SK", ParagonName = "SASKATCHEWAN", ParagonID = 2006, CodeType = CodeType.State },
				new LookUpCodes { Name = "TN", ParagonName = "TENNESSEE", ParagonID = 2007, CodeType = CodeType.State },
				new LookUpCodes { Name = "TT", ParagonName = "TRUST TERRITORIES", ParagonID = 2008, CodeType = CodeType.State },
				new LookUpCodes { Name = "TX", ParagonName = "TEXAS", ParagonID = 2009, CodeType = CodeType.State },
				new LookUpCodes { Name = "UT", ParagonName = "UTAH", ParagonID = 2010, CodeType = CodeType.State },
				new LookUpCodes { Name = "VA", ParagonName = "VIRGINIA", ParagonID = 2011, CodeType = CodeType.State },
				new LookUpCodes { Name = "VI", ParagonName = "VIRGIN ISLANDS", ParagonID = 2012, CodeType = CodeType.State },
				new LookUpCodes { Name = "VT", ParagonName = "VERMONT", ParagonID = 2013, CodeType = CodeType.State },
				new LookUpCodes { Name = "WA", ParagonName = "WASHINGTON", ParagonID = 2014, CodeType = CodeType.State },
				new LookUpCodes { Name = "WI", ParagonName = "WISCONSIN", ParagonID = 2015, CodeType = CodeType.State },
				new LookUpCodes { Name = "WV", ParagonName = "WEST VIRGINIA", ParagonID = 2016, CodeType = CodeType.State },
				new LookUpCodes { Name = "WY", ParagonName = "WYOMING", ParagonID = 2017, CodeType = CodeType.State },
				new LookUpCodes { Name = "YK", ParagonName = "YUKON", ParagonID = 2018, CodeType = CodeType.State },
				new LookUpCodes { Name = "BC", ParagonName = "BRITISH COLUMBIA", ParagonID = 1956, CodeType = CodeType.State },
				new LookUpCodes { Name = "CA", ParagonName = "CALIFORNIA", ParagonID = 1957, CodeType = CodeType.State },
				new LookUpCodes { Name = "CO", ParagonName = "COLORADO", ParagonID = 1958, CodeType = CodeType.State },
				new LookUpCodes { Name = "CT", ParagonName = "CONNECTICUT", ParagonID = 1959, CodeType = CodeType.State },
				new LookUpCodes { Name = "CZ", ParagonName = "CANAL ZONE", ParagonID = 1960, CodeType = CodeType.State },
				new LookUpCodes { Name = "DC", ParagonName = "DISTRICT OF COLUMBIA", ParagonID = 1961, CodeType = CodeType.State },
				new LookUpCodes { Name = "DE", ParagonName = "DELAWARE", ParagonID = 1962, CodeType = CodeType.State },
				new LookUpCodes { Name = "FL", ParagonName = "FLORIDA", ParagonID = 1963, CodeType = CodeType.State },
				new LookUpCodes { Name = "GA", ParagonName = "GEORGIA", ParagonID = 1964, CodeType = CodeType.State },
				new LookUpCodes { Name = "GU", ParagonName = "GUAM", ParagonID = 1965, CodeType = CodeType.State },
				new LookUpCodes { Name = "HI", ParagonName = "HAWAII", ParagonID = 1966, CodeType = CodeType.State },
				new LookUpCodes { Name = "IA", ParagonName = "IOWA", ParagonID = 1967, CodeType = CodeType.State },
				new LookUpCodes { Name = "ID", ParagonName = "IDAHO", ParagonID = 1968, CodeType = CodeType.State },
				new LookUpCodes { Name = "IL", ParagonName = "ILLINOIS", ParagonID = 1969, CodeType = CodeType.State },
				new LookUpCodes { Name = "IN", ParagonName = "INDIANA", ParagonID = 1970, CodeType = CodeType.State },
				new LookUpCodes { Name = "KS", ParagonName = "KANSAS", ParagonID = 1971, CodeType = CodeType.State },
				new LookUpCodes { Name = "KY", ParagonName = "KENTUCKY", ParagonID = 1972, CodeType = CodeType.State },
				new LookUpCodes { Name = "LA", ParagonName = "LOUISIANA", ParagonID = 1973, CodeType = CodeType.State },
				new LookUpCodes { Name = "LB", ParagonName = "LABRADOR", ParagonID = 1974, CodeType = CodeType.State },
				new LookUpCodes { Name = "MA", ParagonName = "MASSACHUSETTS", ParagonID = 1975, CodeType = CodeType.State },
				new LookUpCodes { Name = "MB", ParagonName = "MANITOBA", ParagonID = 1976, CodeType = CodeType.State },
				new LookUpCodes { Name = "AB", ParagonName = "ALBERTA", ParagonID = 1950, CodeType = CodeType.State },
				new LookUpCodes { Name = "AK", ParagonName = "ALASKA", ParagonID = 1951, CodeType = CodeType.State },
				new LookUpCodes { Name = "AL", ParagonName = "ALABAMA", ParagonID = 1952, CodeType = CodeType.State },
				new LookUpCodes { Name = "AR", ParagonName = "ARKANSAS", ParagonID = 1953, CodeType = CodeType.State },
				new LookUpCodes { Name = "AS", ParagonName = "AMERICAN SAMOA", ParagonID = 1954, CodeType = CodeType.State },
				new LookUpCodes { Name = "AZ", ParagonName = "ARIZONA", ParagonID = 1955, CodeType = CodeType.State },
				new LookUpCodes { Name = "MD", ParagonName = "MARYLAND", ParagonID = 1977, CodeType = CodeType.State },
				new LookUpCodes { Name = "ME", ParagonName = "MAINE", ParagonID = 1978, CodeType = CodeType.State },
				new LookUpCodes { Name = "MI", ParagonName = "MICHIGAN", ParagonID = 1979, CodeType = CodeType.State },
				new LookUpCodes { Name = "MN", ParagonName = "MINNESOTA", ParagonID = 1980, CodeType = CodeType.State },
				new LookUpCodes { Name = "MO", ParagonName = "MISSOURI", ParagonID = 1981, CodeType = CodeType.State },
				new LookUpCodes { Name = "MS", ParagonName = "MISSISSIPPI", ParagonID = 1982, CodeType = CodeType.State },
				new LookUpCodes { Name = "MT", ParagonName = "MONTANA", ParagonID = 1983, CodeType = CodeType.State },
				new LookUpCodes { Name = "NB", ParagonName = "NEW BRUNSWICK", ParagonID = 1984, CodeType = CodeType.State },
				new LookUpCodes { Name = "NC", ParagonName = "NORTH CAROLINA", ParagonID = 1985, CodeType = CodeType.State },
				new LookUpCodes { Name = "ND", ParagonName = "NORTH DAKOTA", ParagonID = 1986, CodeType = CodeType.State },
				new LookUpCodes { Name = "NE", ParagonName = "NEBRASKA", ParagonID = 1987, CodeType = CodeType.State },
				new LookUpCodes { Name = "NF", ParagonName = "NEWFOUNDLAND", ParagonID = 1988, CodeType = CodeType.State },
				new LookUpCodes { Name = "NH", ParagonName = "NEW HAMPSHIRE", ParagonID = 1989, CodeType = CodeType.State },
				new LookUpCodes { Name = "NJ", ParagonName = "NEW JERSEY", ParagonID = 1990, CodeType = CodeType.State },
				new LookUpCodes { Name = "NM", ParagonName = "NEW MEXICO", ParagonID = 1991, CodeType = CodeType.State },
				new LookUpCodes { Name = "NS", ParagonName = "NOVA SCOTIA", ParagonID = 1992, CodeType = CodeType.State },
				new LookUpCodes { Name = "NT", ParagonName = "NORTHWEST TERRITORIES", ParagonID = 1993, CodeType = CodeType.State },
				new LookUpCodes { Name = "NV", ParagonName = "NEVADA", ParagonID = 1994, CodeType = CodeType.State },
				new LookUpCodes { Name = "SD", ParagonName = "SOUTH DAKOTA", ParagonID = 4759, CodeType = CodeType.State },
				new LookUpCodes { Name = "__", ParagonName = "Blank state code used for other address", ParagonID = 14973, CodeType = CodeType.State },
				new LookUpCodes { Name = "FM", ParagonName = "FEDERATED STATES OF MICRONESIA", ParagonID = 18323, CodeType = CodeType.State },
				new LookUpCodes { Name = "MH", ParagonName = "MARSHALL ISLANDS", ParagonID = 18324, CodeType = CodeType.State },
				new LookUpCodes { Name = "PW", ParagonName = "PALAU", ParagonID = 18325, CodeType = CodeType.State },
				new LookUpCodes { Name = "MP", ParagonName = "NORTHERN MARIANA ISLANDS", ParagonID = 18326, CodeType = CodeType.State },
				new LookUpCodes { Name = "AP", ParagonName = "ARMED FORCES PACIFIC", ParagonID = 18327, CodeType = CodeType.State },
				new LookUpCodes { Name = "AA", ParagonName = "ARMED FORCES AMERICAS", ParagonID = 18328, CodeType = CodeType.State },
				new LookUpCodes { Name = "AE", ParagonName = "ARMED FORCES AFRICA", ParagonID = 18329, CodeType = CodeType.State }
			};
			
			// The two fixed choices offered for a contact method.
			contactList = new List<string>
			{
				"Email",
				"Phone"
			};

			// The fixed name passed here decides which local database every instance of this view
			// model reads.
			database = new Database("RALVEVAN"); 
			// Runs before GetItems, so the Profile table is set up before it is queried.
			database.CreateTable<Profile>();
			// This default stays in place when the table has no rows, so bindings to Profile's
			// members never meet a null Profile.
			Profile = new Profile();
			// Each pass overwrites Profile and every derived field. With several stored rows, the
			// last one the query returns wins. With none, the body never runs and the selections
			// stay null.
			foreach (Profile call in database.GetItems<Profile>())
			{
				Profile = call;
				// This is computed only from the stored row. Editing the phone parts on Profile
				// later does not update concatphone.
				concatphone = call.phn_ara_cd + call.phn_exc_no + call.phn_lcl_no;
				// Where with FirstOrDefault returns the first entry whose ParagonID equals the
				// stored code, or null if none does. For a stored sex_cd of 2304, that is the
				// "Female" entry.
				sexindex =  Sexes.Where(X =>X.ParagonID == call.sex_cd).FirstOrDefault();
				raceindex =  Races.Where(X =>X.ParagonID == call.rac_cd).FirstOrDefault();
				maritalindex =  MaritalStatuses.Where(X =>X.ParagonID == call.mry_sta_cd).FirstOrDefault();
				// States is the longest list, and a code outside it leaves stateindex null just
				// like the other lookups.
				stateindex =  States.Where(X =>X.ParagonID == call.ste_cd).FirstOrDefault();
			}


        }
    }
}
