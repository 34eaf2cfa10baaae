/*
 * Maps an appointment request to and from JSON, using the camel-case names set by the JsonProperty
 * attributes.
 */
using System;
using Newtonsoft.Json;

namespace mivara.net.Models
{
     public class AppointmentRequest
    {
        [JsonProperty("requestedDate")]
        public DateTime RequestedDate { get; set; }

        /// <summary>
        /// The JSON name keeps the spelling "preferedTimeSlot", and the time slot is free text
        /// rather than a time type.
        /// </summary>
        [JsonProperty("preferedTimeSlot")]
        public string PreferedTimeSlot { get; set; }

        /// <summary>
        /// The request carries both a nested User and a UserId, and nothing in this class keeps the
        /// two in step.
        /// </summary>
        [JsonProperty("user")]
        public User User { get; set; }

        [JsonProperty("userId")]
        public int UserId { get; set; }

        [JsonProperty("appointmentRequestStatus")]
        public AppointmentRequestStatus AppointmentRequestStatus { get; set; }

        [JsonProperty("appointmentRequestStatusId")]
        public int AppointmentRequestStatusId { get; set; }

        [JsonProperty("notes")]
        public string Notes { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("cleaningRequired")]
        public bool CleaningRequired { get; set; }
       }
}
