using System.Collections.Generic;

namespace IxreNex.SATWebServices.Entities.Status
{
    public class StatusResponse
    {
        private List<StatusResponseItem> Responsedata;

        public StatusResponse()
        {
        }
    }

    /// <summary>
    /// One entry per queried request. StatusID is an int, so it reads 0 when the service sends no
    /// value.
    /// </summary>
    public class StatusResponseItem
    {
        /// <summary>
        /// Gets or sets the RequestID
        /// </summary>
        public string RequestID { get; set; }

        /// <summary>
        /// Gets or sets the StatusID
        /// </summary>
        public int StatusID { get; set; }

        /// <summary>
        /// Gets or sets the Status
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the ErrorMessage
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
