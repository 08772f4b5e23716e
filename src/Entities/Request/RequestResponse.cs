using System.Collections.Generic;

namespace IxreNex.SATWebServices.Entities.Request
{
    public class RequestResponse
    {
        /// <summary>
        /// Gets or sets the Operations
        /// </summary>
        public List<Operation> Operations { get; set; }
    }

    /// <summary>
    /// Adds no members, so it has the same shape as RequestResponse.
    /// </summary>
    public class PollingResponse : RequestResponse
    {
    }
}
