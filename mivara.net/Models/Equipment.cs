using System;

namespace mivara.net.Models
{
    public class Equipment
    {
        public int Id { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Type { get; set; }
        public int UserId { get; set; }
        /// <summary>
        /// Nullable: equipment that was never serviced has no date.
        /// </summary>
        public DateTime? LastServiceDate { get; set; }
        public int ExternalEquipmentId { get; set; }
        public int EquipmentTargetMonth { get; set; }
    }
}
