/*
 * An asynchronous equipment contract with a fetch that returns no data, two reads that return
 * equipment lists, and clearing of local equipment.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelneRix.Models;

namespace TelneRix.Services
{
    public interface IEquipmentService
    {
        Task GetEquipment();

        Task<List<EquipmentModel>> GetEquipmentTest();

        Task<List<EquipmentModel>> GetLocalEquipmentAsync();

        Task DeleteLocalEquipment();
    }
}
