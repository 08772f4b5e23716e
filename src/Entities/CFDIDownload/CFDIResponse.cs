using System;

namespace IxreNex.SATWebServices.Entities.CFDIDownload
{
    /// <summary>
    /// Contians de search result for the specified UUIDs
    /// </summary>
    public class CFDIResponse
    {
        /// <summary>
        /// RFC of the issuer signing the CFDI
        /// </summary>
        public string RfcSender { get; set; }

        /// <summary>
        /// RFC customer CFDI
        /// </summary>
        public string RfcReceiver { get; set; }

        /// <summary>
        /// Name of the issuer signing the CFDI
        /// </summary>
        public string NameSender { get; set; }

        /// <summary>
        /// Name of the customer CFDI
        /// </summary>
        public string NameReceiver { get; set; }

        /// <summary>
        /// CFDI issue date
        /// </summary>
        public DateTime IssueDate { get; set; }

        /// <summary>
        /// Date of CFDI certification
        /// </summary>
        public DateTime StampingDate { get; set; }

        /// <summary>
        /// Date of cancelation of the CFDI 
        /// </summary>
        public DateTime CancellationDate { get; set; }

        /// <summary>
        /// RFC of the certifying PAC CFDI
        /// </summary>
        public string RfcPAC { get; set; }

        /// <summary>
        /// CFDI Amount
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Effect of the CFDI
        /// </summary>
        public string EffectProof { get; set; }

        /// <summary>
        /// Estatus of CFDI requested
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Shows if the requested CFDI-is stored
        /// </summary>
        public bool Downloaded { get; set; }

        /// <summary>
        /// URL where the requested CFDI is stored
        /// </summary>
        public string UrlLocation { get; set; }

        /// <summary>
        /// ID CFDI requested
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Indicates CFDI request is active
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Deletion date of the CFDI
        /// </summary>
        public DateTime DeleteDate { get; set; }

        /// <summary>
        /// The date fields here, Timestamp included, are non-nullable DateTime. A date that was
        /// never set reads as DateTime.MinValue, so a missing cancellation or deletion date cannot
        /// be told apart from that value.
        /// </summary>
        public DateTime Timestamp { get; set; }
    }
}
