using System;
using SQLite;

namespace TelneRix.Models
{
    public class EquipmentModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Type { get; set; }
        public int UserId { get; set; }
        public DateTime? LastServiceDate { get; set; }
        public int ExternalEquipmentId { get; set; }
        public int EquipmentTargetMonth { get; set; }
    }
}
