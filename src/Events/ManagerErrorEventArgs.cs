using System;

namespace IxreNex.SATWebServices.Events
{
    /// <summary>
    /// Defines the <see cref="ManagerErrorEventArgs" />
    /// </summary>
    public class ManagerErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the Source
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Gets or sets the Error
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Gets or sets the ExecptionObj
        /// </summary>
        public Exception ExecptionObj { get; set; }
    }
}
