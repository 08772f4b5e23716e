namespace IxreNex.SATWebServices.Entities.Request
{
    public class Operation
    {
        /// <summary>
        /// Defines the _operationID
        /// </summary>
        private string _operationID;

        /// <summary>
        /// Defines the _typeRequest
        /// </summary>
        private string _typeRequest;

        /// <summary>
        /// Defines the _code
        /// </summary>
        private int _code;

        /// <summary>
        /// Defines the _message
        /// </summary>
        private string _message;

        /// <summary>
        /// Initializes a new instance of the <see cref="Operation"/> class.
        /// </summary>
        public Operation()
        {
            // OperationID, TypeRequest and Message start as empty strings rather than null, so
            // callers can read them on a new instance without a null check. Code starts at 0, the
            // same as the int default. Every property is a plain pass-through to its backing
            // field, with no validation on set.
            this._operationID = string.Empty;
            this._typeRequest = string.Empty;
            this._code = 0;
            this._message = string.Empty;
        }

        /// <summary>
        /// Gets or sets the OperationID
        /// </summary>
        public string OperationID { get => _operationID; set => _operationID = value; }

        /// <summary>
        /// Gets or sets the TypeRequest
        /// </summary>
        public string TypeRequest { get => _typeRequest; set => _typeRequest = value; }

        /// <summary>
        /// Gets or sets the Code
        /// </summary>
        public int Code { get => _code; set => _code = value; }

        /// <summary>
        /// Gets or sets the Message
        /// </summary>
        public string Message { get => _message; set => _message = value; }
    }
}
