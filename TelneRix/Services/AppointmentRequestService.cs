/*
 * Fetches appointment requests from the remote mobile client and maps each onto an app-side model,
 * and sends new requests the other way. Both paths check connectivity first but react differently:
 * the read returns an empty list when offline, while the write throws. Mapping is field by field
 * in both directions, so a field added to either type must be copied in both methods.
 */
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelneRix.Models;
using mivara.net.Models;
using System.Linq.Expressions;
using System.Threading;

namespace TelneRix.Services
{
    public class AppointmentRequestService : ServiceBase<AppointmentRequestModel>, IAppointmentRequestService
    {
        public async Task<List<AppointmentRequestModel>> GetAppointmentRequests()
        {
            // The list is created before the connectivity check so an offline call yields an empty
            // list rather than null.
            List<AppointmentRequestModel> appointmentRequestModels = new List<AppointmentRequestModel>();
            if (CrossConnectivity.Current.IsConnected)
            {
                // CancellationToken.None means a caller cannot cancel this request once it starts.
                var requests = await MobileClient.GetAppointmentRequestsAsync(CancellationToken.None);
                foreach (AppointmentRequest appointmentRequest in requests)
                {
                    // Seven fields are copied, Id included; anything else on the server object is
                    // dropped.
                    AppointmentRequestModel appointmentRequestModel = new AppointmentRequestModel()
                    {
                        Id = appointmentRequest.Id,
                        RequestedDate = appointmentRequest.RequestedDate,
                        PreferedTimeSlot = appointmentRequest.PreferedTimeSlot,
                        UserId = appointmentRequest.UserId,
                        AppointmentRequestStatusId = appointmentRequest.AppointmentRequestStatusId,
                        Notes = appointmentRequest.Notes,
                        CleaningRequired = appointmentRequest.CleaningRequired
                    };

                    appointmentRequestModels.Add(appointmentRequestModel);
                }

            }

            return appointmentRequestModels;
        }

        public async Task AddAppointmentRequest(AppointmentRequestModel appointmentRequestModel)
        {
            // Unlike the read path, being offline is an error here, thrown as a plain Exception
            // that callers must catch.
            if (!CrossConnectivity.Current.IsConnected)
            {
                throw new Exception("No Network");
            }

            // Id is not copied, so the outgoing request carries no identifier from the model.
            var appointmentRequest = new AppointmentRequest()
            {
                AppointmentRequestStatusId = appointmentRequestModel.AppointmentRequestStatusId,
                RequestedDate = appointmentRequestModel.RequestedDate,
                PreferedTimeSlot = appointmentRequestModel.PreferedTimeSlot,
                Notes = appointmentRequestModel.Notes,
                UserId = appointmentRequestModel.UserId,
                CleaningRequired = appointmentRequestModel.CleaningRequired,
            };

            await MobileClient.AddAppointmentRequestsAsync(appointmentRequest);

        }
    }
}
