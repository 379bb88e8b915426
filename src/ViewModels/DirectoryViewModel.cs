/*
 * Backs a directory that lists either people or departments, chosen by a segment index. People
 * rows and department rows are read from the local database into two master lists, both shaped as
 * CorpDir. UpdateList builds Dirs from the active list by filtering and sorting it. The search and
 * segment commands change that state and rebuild Dirs. UpdateCommand reloads both lists from the
 * database, and RefreshCommand runs the remote fetches before reloading. Dirs is replaced rather
 * than edited, so each rebuild outside the constructor is followed by OnPropertyChanged("Dirs").
 */
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.Services;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace ElvaRa.ViewModels
{
    public class DirectoryViewModel : BaseViewModel
    {
        private readonly Database database;
        /// <summary>
        /// UpdateList replaces this with a new collection on each rebuild, and its auto-property
        /// setter raises nothing on its own.
        /// </summary>
        public ObservableCollection<CorpDir> Dirs { get; set; }
        /// <summary>
        /// These are the unfiltered master lists: people rows here, and department rows mapped onto
        /// CorpDir fields in DeptDirsOriginal. Only the load loops change their contents.
        /// </summary>
        public ObservableCollection<CorpDir> CorpDirsOriginal { get; set; }
        public ObservableCollection<CorpDir> DeptDirsOriginal { get; set; }
        public string SearchText { get; set; }
        /// <summary>
        /// 0 selects people and 1 selects departments. For any other value UpdateList leaves Dirs
        /// as it was.
        /// </summary>
        public int SelectedSegment { get; set; }
        public Command SearchChanged { get; set; }
        public Command SegmentChanged { get; set; }
        public bool isRefreshing { get; set; }
        public DirectoryViewModel()
        {
            database = new Database("RALVEVAN");
            database.CreateTable<CorpDir>();
            database.CreateTable<Department>();

            
            Dirs = new ObservableCollection<CorpDir>();
            CorpDirsOriginal = new ObservableCollection<CorpDir>();
            DeptDirsOriginal = new ObservableCollection<CorpDir>();

            // The view passes a string search term to one command and an int segment index to the
            // other.
            SearchChanged = new Command<string>(searchchanged);
            SegmentChanged = new Command<int>(segmentchanged);

            Dirs.Clear();
            foreach (CorpDir c in database.Query<CorpDir>("Select * from CorpDir"))
            {
                // Colour depends on Id. A multiple of 3 takes the first shade even when the Id is
                // also even, other even Ids take the second, and the rest take the third. So Id 6
                // gives the first shade, 4 the second and 5 the third. Every load loop repeats
                // this rule.
                if (c.Id % 3 == 0)
                {
                    c.IconColor = "#084d6b";
                }
                else if (c.Id % 2 == 0)
                {
                    c.IconColor = "#096b96";
                }
                else
                {
                    c.IconColor = "#0c8bc2";
                }

                // Appending a space lets the view join the name parts directly. A null name
                // becomes " ", so FirstName is never null when the search filter calls ToUpper on
                // it.
                c.FirstName = c.FirstName + " ";
                c.MiddleInitial = c.MiddleInitial + " ";

                CorpDirsOriginal.Add(c);
            }
            // SelectedSegment is still 0 here, so Dirs starts as all people sorted by LastName.
            // Departments load after this call.
            UpdateList(SelectedSegment);

            // The query reshapes Department rows into CorpDir columns. The location description
            // becomes LastName and the two address lines become AssignmentTitle. LocationDesc
            // becomes "Locality , State , Zip" with the state capitalised on its first letter
            // only, so "TEXAS" reads "Texas".
            foreach (CorpDir c in database.Query<CorpDir>("Select Id, BatchId as PersonCode, '' as FirstName, null as MiddleInitial, LocationDesc as LastName, AddressLine1 || ' ' || AddressLine2 as AssignmentTitle, PhoneNumber,Locality || ' , ' || UPPER(SUBSTR(StateProvinceName, 1, 1)) || LOWER(SUBSTR(StateProvinceName, 2))  || ' , ' || ZipPostal as LocationDesc,AddressLine1,AddressLine2,Locality,StateProvinceName,ZipPostal,null as Initials, null as IconColor from Department"))
            {
                // The query leaves Initials null, so it is set here to the first letter of the
                // department name held in LastName.
                c.Initials = c.LastName.Substring(0, 1);

                if (c.Id % 3 == 0)
                {
                    c.IconColor = "#084d6b";
                }
                else if (c.Id % 2 == 0)
                {
                    c.IconColor = "#096b96";
                }
                else
                {
                    c.IconColor = "#0c8bc2";
                }

                DeptDirsOriginal.Add(c);
            }
        }
        /// <summary>
        /// Filtering is a case-insensitive prefix match, and results are ordered by LastName. A
        /// null SearchText keeps every row. For people, "sm" keeps rows whose first or last name
        /// starts with SM; for departments only LastName is tested.
        /// </summary>
        public void UpdateList(int index)
        {
            if (SelectedSegment == 0)
            {
                if (SearchText == null)
                {
                    Dirs = new ObservableCollection<CorpDir>(CorpDirsOriginal.OrderBy(i => i.LastName));
                }
                else
                {
                    // LastName is guarded with ?? "" because a people row may lack it. FirstName
                    // needs no guard since the load loop already appended a space.
                    Dirs = new ObservableCollection<CorpDir>(CorpDirsOriginal.Where(w => w.FirstName.ToUpper().StartsWith(SearchText.ToUpper()) || (w.LastName ?? "").ToUpper().StartsWith(SearchText.ToUpper())).OrderBy(i => i.LastName));
                }
            }
            else if (SelectedSegment == 1)
            {
                if (SearchText == null)
                {
                    Dirs = new ObservableCollection<CorpDir>(DeptDirsOriginal.OrderBy(i => i.LastName));
                }
                else
                {
                    Dirs = new ObservableCollection<CorpDir>(DeptDirsOriginal.Where(w => w.LastName.ToUpper().StartsWith(SearchText.ToUpper())).OrderBy(i => i.LastName));
                }
            }
        }

        /// <summary>
        /// Reloads both master lists from the local database without fetching, then rebuilds Dirs
        /// for the current segment and search. The getter creates a new Command on each read.
        /// </summary>
        public ICommand UpdateCommand =>
            new Command(async () =>
            {
                CorpDirsOriginal.Clear();
                foreach (CorpDir c in database.Query<CorpDir>("Select * from CorpDir"))
                {
                    if (c.Id % 3 == 0)
                    {
                        c.IconColor = "#084d6b";
                    }
                    else if (c.Id % 2 == 0)
                    {
                        c.IconColor = "#096b96";
                    }
                    else
                    {
                        c.IconColor = "#0c8bc2";
                    }

                    c.FirstName = c.FirstName + " ";
                    c.MiddleInitial = c.MiddleInitial + " ";

                    CorpDirsOriginal.Add(c);
                }

                DeptDirsOriginal.Clear();
                foreach (CorpDir c in database.Query<CorpDir>("Select Id, BatchId as PersonCode, '' as FirstName, null as MiddleInitial, LocationDesc as LastName, AddressLine1 || ' ' || AddressLine2 as AssignmentTitle, PhoneNumber,Locality || ' , ' || UPPER(SUBSTR(StateProvinceName, 1, 1)) || LOWER(SUBSTR(StateProvinceName, 2))  || ' , ' || ZipPostal as LocationDesc,AddressLine1,AddressLine2,Locality,StateProvinceName,ZipPostal,null as Initials, null as IconColor from Department"))
                {
                    c.Initials = c.LastName.Substring(0,1);

                    if (c.Id % 3 == 0)
                    {
                        c.IconColor = "#084d6b";
                    }
                    else if (c.Id % 2 == 0)
                    {
                        c.IconColor = "#096b96";
                    }
                    else
                    {
                        c.IconColor = "#0c8bc2";
                    }

                    DeptDirsOriginal.Add(c);
                }
                UpdateList(SelectedSegment);
                OnPropertyChanged("Dirs");
            });

        /// <summary>
        /// isRefreshing is a plain auto-property, so its change is raised by hand before and after
        /// the fetches. Each master list is reloaded from the database only when its fetch returns
        /// true; otherwise it keeps its rows.
        /// </summary>
        public ICommand RefreshCommand =>
            new Command(async () =>
            {
                isRefreshing = true;
                OnPropertyChanged("isRefreshing");
                if (await GetEmployeeData.start_getCorpDirectoryAsync())
                {
                    CorpDirsOriginal.Clear();
                    foreach (CorpDir c in database.Query<CorpDir>("Select * from CorpDir"))
                    {
                        if (c.Id % 3 == 0)
                        {
                            c.IconColor = "#084d6b";
                        }
                        else if (c.Id % 2 == 0)
                        {
                            c.IconColor = "#096b96";
                        }
                        else
                        {
                            c.IconColor = "#0c8bc2";
                        }

                        c.FirstName = c.FirstName + " ";
                        c.MiddleInitial = c.MiddleInitial + " ";

                        CorpDirsOriginal.Add(c);
                    }
                    UpdateList(SelectedSegment);
                    OnPropertyChanged("Dirs");
                }

                // The department fetch runs after the person fetch whatever the result of the
                // first, and Dirs is rebuilt after it as after the person fetch.
                if (await GetEmployeeData.start_getDepartDirectoryAsync())
                {
                    DeptDirsOriginal.Clear();
                    foreach (CorpDir c in database.Query<CorpDir>("Select Id, BatchId as PersonCode, '' as FirstName, null as MiddleInitial, LocationDesc as LastName, AddressLine1 || ' ' || AddressLine2 as AssignmentTitle, PhoneNumber,Locality || ' , ' || UPPER(SUBSTR(StateProvinceName, 1, 1)) || LOWER(SUBSTR(StateProvinceName, 2)) || ' , ' || ZipPostal as LocationDesc,AddressLine1,AddressLine2,Locality,StateProvinceName,ZipPostal,null as Initials, null as IconColor from Department"))
                    {
                        c.Initials = c.LastName.Substring(0, 1);

                        if (c.Id % 3 == 0)
                        {
                            c.IconColor = "#084d6b";
                        }
                        else if (c.Id % 2 == 0)
                        {
                            c.IconColor = "#096b96";
                        }
                        else
                        {
                            c.IconColor = "#0c8bc2";
                        }

                        DeptDirsOriginal.Add(c);
                    }
                    UpdateList(SelectedSegment);
                    OnPropertyChanged("Dirs");
                }
                // This is reached only after both fetches have returned.
                isRefreshing = false;
                OnPropertyChanged("isRefreshing");
            });

        /// <summary>
        /// The search stays within the current segment. An empty string is not null, so it goes
        /// through the filter, and since every string starts with "" all rows are kept.
        /// </summary>
        public void searchchanged(string search)
        {
            SearchText = search;
            OnPropertyChanged("SearchText");
            UpdateList(SelectedSegment);
            OnPropertyChanged("Dirs");
        }
        /// <summary>
        /// Switching segment clears the search before rebuilding, so the new segment opens with all
        /// its rows sorted by LastName.
        /// </summary>
        public void segmentchanged(int index)
        {
            SelectedSegment = index;
            SearchText = null;
            OnPropertyChanged("SearchText");
            UpdateList(SelectedSegment);
            OnPropertyChanged("Dirs");
        }
    }
}
