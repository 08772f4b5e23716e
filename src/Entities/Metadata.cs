namespace IxreNex.SATWebServices.Entities
{
    /// <summary>
    /// Defines the <see cref="Metadata" />
    /// </summary>
    public class Metadata
    {
        /// <summary>
        /// Gets or sets the Uuid
        /// </summary>
        public string Uuid { get; set; }

        /// <summary>
        /// Gets or sets the RfcEmisor
        /// </summary>
        public string RfcEmisor { get; set; }

        /// <summary>
        /// Gets or sets the NombreEmisor
        /// </summary>
        public string NombreEmisor { get; set; }

        /// <summary>
        /// Gets or sets the RfcReceptor
        /// </summary>
        public string RfcReceptor { get; set; }

        /// <summary>
        /// Gets or sets the NombreReceptor
        /// </summary>
        public string NombreReceptor { get; set; }

        /// <summary>
        /// Gets or sets the RfcPac
        /// </summary>
        public string RfcPac { get; set; }

        /// <summary>
        /// Gets or sets the FechaEmision
        /// </summary>
        public string FechaEmision { get; set; }

        /// <summary>
        /// Gets or sets the FechaCertificacionSat
        /// </summary>
        public string FechaCertificacionSat { get; set; }

        /// <summary>
        /// Gets or sets the Monto
        /// </summary>
        public string Monto { get; set; }

        /// <summary>
        /// Gets or sets the EfectoComprobante
        /// </summary>
        public string EfectoComprobante { get; set; }

        /// <summary>
        /// Gets or sets the Estatus
        /// </summary>
        public string Estatus { get; set; }

        /// <summary>
        /// Gets or sets the FechaCancelacion
        /// </summary>
        public string FechaCancelacion { get; set; }

        /// <summary>
        /// Gets or sets the EstadoCancelacion
        /// </summary>
        public string EstadoCancelacion { get; set; }
    }
}
