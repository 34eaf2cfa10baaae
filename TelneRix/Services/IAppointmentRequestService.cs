/*
 * An asynchronous contract for reading the list of appointment requests and adding a single new
 * one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelneRix.Models;

namespace TelneRix.Services
{
    public interface IAppointmentRequestService
    {
        Task<List<AppointmentRequestModel>> GetAppointmentRequests();

        Task AddAppointmentRequest(AppointmentRequestModel appointmentRequestModel);
    }
}
