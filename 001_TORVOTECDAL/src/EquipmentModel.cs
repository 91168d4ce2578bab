/*
 * Wraps one equipment id, serialized under the short JSON name E.
 */
using System.Text.Json.Serialization;

namespace TORVOTEC.DAL
{
    public class EquipmentModel
    {
        [JsonConstructor]
        public EquipmentModel(int equipmentId) => EquipmentId = equipmentId;

        [JsonInclude]
        [JsonPropertyName("E")]
        public int EquipmentId { get; set; }
    }
}
