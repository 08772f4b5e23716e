/*
 * Carries a CFDI request's date range, RFC and type as unparsed strings, and a response that holds
 * only an operation ID.
 */
using System;

namespace IxreNex.SATWebServices.Entities.CFDIRequest
{
    public class CFDIRequestParam
    {
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string Rfc { get; set; }

        public string Type { get; set; }
    }

    public class CFDIResponseParam
    {
        public string OperationID { get; set; }
    }
}
