using System;
using System.Collections.Generic;
using IxreNex.Schemas.SATWebService;
using IxreNex.SATWebServices.Entities;
using IxreNex.SATWebServices.Entities.Dto;
using IxreNex.SATWebServices.Entities.Status;

namespace IxreNex.SATWebServices.Interfaces
{
    /// <summary>
    /// I Can Be used to query the status.
    /// </summary>
    public interface ISendDownloadRequest
    {
        /// <summary>
        /// Sends the certificate request.
        /// </summary>
        string SendCertificateRequest(RequestServiceParameters request);

        /// <summary>
        /// Gets the status of the requests.
        /// </summary>
        IEnumerable<StatusResponseItem> GetStatus(StatusRequest request);

        /// <summary>
        /// Sends the download request.
        /// </summary>
        List<Metadata> SendDownloadRequest(CfdiDownloadDto request, Action<long> refreshAction);
    }
}
