using System;
using System.Collections.Generic;
using IxreNex.Schemas.SATWebService;

namespace IxreNex.SATWebServices.Entities.Status
{
    /// <summary>
    /// This object contains the information about the IDRequest to know the status of a request
    /// </summary>
    public class StatusRequest : TokenDto
    {

        /// <summary>
        /// Copies Token, Rfc, Url and UrlCertificate from baseInfo. RequestIDs is not set here and
        /// stays null until the caller assigns it.
        /// </summary>
        public StatusRequest(TokenDto baseInfo)
        {
            Token = baseInfo.Token;
            Rfc = baseInfo.Rfc;
            Url = baseInfo.Url;
            UrlCertificate = baseInfo.UrlCertificate;
        }

        public StatusRequest() { }

        /// <summary>
        /// Gets or sets the RequestIDs
        /// </summary>
        public List<Guid> RequestIDs { get; set; }
    }
}
