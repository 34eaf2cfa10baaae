/*
 * Pulls equipment records from the remote mobile client and saves them in the store inherited from
 * ServiceBase, matched by ExternalEquipmentId. GetEquipment maps each remote item and passes it to
 * CreateEquipmentAsync, which inserts when no stored record shares that external id and updates
 * otherwise. GetEquipmentTest runs two fixed records through the same insert-or-update path and
 * returns them. GetLocalEquipmentAsync reads the stored records back, and DeleteLocalEquipment
 * removes them one at a time. GetEquipment and GetEquipmentTest throw "No Network" when offline.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using mivara.net.Models;
using Plugin.Connectivity;
using TelneRix.Models;

namespace TelneRix.Services
{
    public class EquipmentService : ServiceBase<EquipmentModel>, IEquipmentService
    {
        /// <summary>
        /// Returns nothing; results reach only the store, so callers read them afterwards through
        /// GetLocalEquipmentAsync.
        /// </summary>
        public async Task GetEquipment()     
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                throw new Exception("No Network");
            }

            var equipments = await MobileClient.GetEquipmentsAsync();


            // Items are saved one after another, each awaited, so a failure partway leaves the
            // earlier items already stored.
            foreach (var equipment in equipments)
            {               

                var equipmentModel = new EquipmentModel()
                {
                    Id = equipment.Id,
                    Make = equipment.Make,
                    Model = equipment.Model,
                    Type = equipment.Type,
                    UserId = equipment.UserId,
                    LastServiceDate = equipment.LastServiceDate,
                    ExternalEquipmentId = equipment.ExternalEquipmentId,
                    EquipmentTargetMonth = equipment.EquipmentTargetMonth
                };

                await CreateEquipmentAsync(equipmentModel);
            }            
        }

        public async Task<List<EquipmentModel>> GetEquipmentTest()
        {
            List<EquipmentModel> equipments = new List<EquipmentModel>();
            if (!CrossConnectivity.Current.IsConnected)
            {
                throw new Exception("No Network");
            }

            // LastServiceDate is set to DateTime.Now, so it changes on every call, and
            // EquipmentTargetMonth is left unset.
            var equipmentModel = new EquipmentModel()
            {
                Id = 1,
                Make = "Test Make 1",
                Model = "Test Model l",
                Type = "Test Type 1",
                UserId = 2,
                ExternalEquipmentId = 240012,
                LastServiceDate = DateTime.Now
                
            };

            var equipmentModel1 = new EquipmentModel()
            {
                Id = 2,
                Make = "Test Make 2",
                Model = "Test Model 2",
                Type = "Test Type 2",
                UserId = 2,
                ExternalEquipmentId = 240015,
                LastServiceDate = DateTime.Now
            };

            equipments.Add(equipmentModel);
            equipments.Add(equipmentModel1);


            // The two external ids differ (240012 and 240015), so the first call inserts both and
            // later calls update them.
            await CreateEquipmentAsync(equipmentModel);
            await CreateEquipmentAsync(equipmentModel1);
            return equipments;
        }

        public async Task<List<EquipmentModel>> GetLocalEquipmentAsync()
        {
           

            return await GetAllAsync();
            
        }

        public async Task CreateEquipmentAsync(EquipmentModel equipmentModel)
        {

            // Matching uses ExternalEquipmentId, not Id: a remote item with external id 240012
            // updates the stored record with 240012 whatever Ids the two carry.
            var existingEquipmentModel = await GetAsync(x => x.ExternalEquipmentId == equipmentModel.ExternalEquipmentId);
            if (existingEquipmentModel == null)
            {
               await CreateAsync(equipmentModel);
            }
            else
            {
              // The incoming model, not the stored one just found, is passed on, so its Id is the
              // one the update receives.
              await UpdateAsync(equipmentModel);
            }
            
        }


        public async Task DeleteLocalEquipment()
        {
            // The full list is read first and each record is then deleted separately; an empty
            // store makes no delete calls.
            var equipments = await GetLocalEquipmentAsync();
            foreach (var equipment in equipments)
            {
                await DeleteAsync(equipment);
            }
        }

    }
}
