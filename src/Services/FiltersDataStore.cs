/*
 * Keeps Filter objects in an in-memory list that the constructor seeds with three groups, told
 * apart by Type: "Unit", "Condition" (each with its own switchColor) and "Specialized". The async
 * methods work on that list directly and wrap each result in an already-completed task, so nothing
 * is awaited for real. Entries are matched by ID, and IDs are fresh GUIDs for each instance.
 * Nothing is saved, so every new FiltersDataStore starts again from the seeded entries, and
 * changes made through one instance are not seen by another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElvaRa.Models;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ElvaRa.Services
{
    public class FiltersDataStore : IDataStore<Filter>
    {
        /// <summary>
        /// The one backing list for every method. GetObjectsAsync hands out this same list object,
        /// so a caller holding it sees later adds, updates and deletes.
        /// </summary>
        List<Filter> filters;

        public FiltersDataStore()
        {
            filters = new List<Filter>();
            // Each entry gets a new GUID on every construction, so an ID is only valid for the
            // instance it came from and cannot be kept across runs.
            var mockItems = new List<Filter>
            {
                
                // Map 1 Nursing Units
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Select All", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "BBCL", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "BBEN", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "BBOR", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "BBPK", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "BBRD", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "BBRN", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "BBSD", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "BBSP", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "CVRA", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Emergency", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "EXPB OP", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "FBRN", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "ICUB", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "ICUC", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "LDRP", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "NICU", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "PACU", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "PEDS", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "PICU", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "PTA2-Telemetry", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "PTA3-Med/Tel", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "PTA4-Surgery Overflow", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "PTB3-MACU", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "PTB4-Surgery", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "PTB5-Telemetry", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "PTB6-Oncology", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Rec2", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Recovery", Type = "Unit" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Same Day Surgery", Type = "Unit" },

                // Map 2 Conditions
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Condition", Type = "Condition", switchColor = Color.Orange},
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Condition2", Type = "Condition", switchColor = Color.Yellow },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Condition3", Type = "Condition", switchColor = Color.Cyan },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Condition4", Type = "Condition", switchColor = Color.Green },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Condition5", Type = "Condition", switchColor = Color.Purple },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Condition6", Type = "Condition", switchColor = Color.Red },

                // Map 3 Specialized Units
                new Filter { ID = Guid.NewGuid().ToString(), Name = "No Groups Assigned", Type = "Specialized" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "AMI(*)", Type = "Specialized" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "COPD(*)", Type = "Specialized" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Diabetes(*)", Type = "Specialized" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Heart Failure", Type = "Specialized" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "PEDS-BURN", Type = "Specialized" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Pneumonia(*)", Type = "Specialized" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "SDS/Endo", Type = "Specialized" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Stroke(*)", Type = "Specialized" },
                new Filter { ID = Guid.NewGuid().ToString(), Name = "Test Group", Type = "Specialized" }
            };

            // Entries are added in declaration order, so a listing shows units first, then
            // conditions, then specialized groups, until updates reorder them.
            foreach (var item in mockItems)
            {
                filters.Add(item);
            }
        }

        /// <summary>
        /// Appends without checking for an existing ID. With duplicate IDs, later lookups, updates
        /// and deletes reach only the first match. Always returns true.
        /// </summary>
        public async Task<bool> AddObjectAsync(Filter filter)
        {
            filters.Add(filter);
            return await Task.FromResult(true);
        }

        public async Task<bool> UpdateObjectAsync(Filter filter)
        {
            // FirstOrDefault gives null when no filter has this ID. List.Remove(null) then removes
            // nothing, so updating an unknown ID acts like an add.
            var _item = filters.Where((Filter arg) => arg.ID == filter.ID).FirstOrDefault();
            filters.Remove(_item);
            // The replacement goes to the end of the list rather than back into its old slot. For
            // example, updating "BBCL", second in the list, moves it after "Test Group".
            filters.Add(filter);

            return await Task.FromResult(true);
        }

        /// <summary>
        /// An unknown ID removes nothing and still returns true. With duplicate IDs, only the first
        /// match is removed.
        /// </summary>
        public async Task<bool> DeleteObjectAsync(string ID)
        {
            var _item = filters.Where((Filter arg) => arg.ID == ID).FirstOrDefault();
            filters.Remove(_item);

            return await Task.FromResult(true);
        }
        public async Task<Filter> GetObjectAsync(string ID)
        {
            // Returns null when no filter has this ID.
            return await Task.FromResult(filters.FirstOrDefault(s => s.ID == ID));
        }

        /// <summary>
        /// Returns the live backing list rather than a snapshot.
        /// </summary>
        public async Task<IEnumerable<Filter>> GetObjectsAsync(bool forceRefresh = false)
        {

            return await Task.FromResult(filters);
        }


    }
}
