/*
 * Holds a named list of equipment ids with a primary flag, serialized to JSON under the short
 * names N, L and P, with the private members included. Adding, removing and renaming change the
 * list in place and raise OnChange only when something actually changed, so subscribers can
 * refresh. The add methods skip ids already present, so entries that come only through them keep
 * each id at most once.
 */
using System.Text.Json.Serialization;

namespace TORVOTEC.DAL
{
    public sealed class AssetCollection
    {
        [JsonConstructor]
        public AssetCollection(string collectionName, List<EquipmentModel> equipmentList, bool isPrimary) => (CollectionName, EquipmentList, IsPrimary) = (collectionName, equipmentList, isPrimary);

        [JsonInclude]
        [JsonPropertyName("N")]
        private string CollectionName { get; set; }

        [JsonInclude]
        [JsonPropertyName("L")]
        private List<EquipmentModel> EquipmentList { get; }

        [JsonInclude]
        [JsonPropertyName("P")]
        public bool IsPrimary { get; internal set; }

        /// <summary>
        /// Returns the stored list itself, so later additions and removals show through to the
        /// caller.
        /// </summary>
        public IEnumerable<EquipmentModel> GetEquipmentList()
        {
            return EquipmentList;
        }

        public IEnumerable<int> GetEquipmentIds()
        {
            return EquipmentList.Select(x => x.EquipmentId);
        }

        public string GetName()
        {
            return CollectionName;
        }

        public void RemoveFromCollection(MachinePakData machinePak)
        {
            // Only the first entry with the pak's id is removed; a list deserialized with
            // duplicate ids keeps the others.
            var model = EquipmentList.FirstOrDefault(x => x.EquipmentId == machinePak.MachineId);
            if (model is not null)
            {
                EquipmentList.Remove(model);
                NotifyStateChanged();
            }
        }

        /// <summary>
        /// Rename this collection to collectionName
        /// </summary>
        /// <param name="collectionName"></param>
        public void RenameCollection(string collectionName)
        {
            if (!String.IsNullOrEmpty(collectionName))
            {
                CollectionName = collectionName;
                NotifyStateChanged();
            }
        }

        /// <summary>
        /// Add over a model asset
        /// </summary>
        /// <param name="machinePak"></param>
        internal void AddAsset(MachinePakData machinePak)
        {
            var model = new EquipmentModel(machinePak.MachineId);
            if (!EquipmentList.Any(x => x.EquipmentId == model.EquipmentId))
            {
                EquipmentList.Add(model);
                NotifyStateChanged();
            }
        }

        /// <summary>
        /// Add over a model asset
        /// </summary>
        /// <param name="machinePaks"></param>
        internal void AddRangeAsset(IEnumerable<MachinePakData> machinePaks)
        {
            // Each pak is checked against the live list, so a duplicate within the input is added
            // once: with ids 1 and 2 stored, adding paks 2, 3 and 3 adds 3 once and raises a
            // single OnChange.
            var notify = false;
            foreach (var machinePak in machinePaks)
            {
                var model = new EquipmentModel(machinePak.MachineId);
                if (!EquipmentList.Any(x => x.EquipmentId == model.EquipmentId))
                {
                    notify = true;
                    EquipmentList.Add(model);
                }
            }
            if (notify)
                NotifyStateChanged();
        }

        internal event Action? OnChange;

        void NotifyStateChanged()
        {
            OnChange?.Invoke();
        }
    }
}
