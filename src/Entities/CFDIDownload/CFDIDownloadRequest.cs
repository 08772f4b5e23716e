using System;
using System.Collections.Generic;

namespace IxreNex.SATWebServices.Entities.CFDIDownload
{
    ///<summary>
    ///Property to sort records may contain any field of type Fecha or create uses
    ///<summary>
    public class CFDIOrderParams
    {
        ///<summary>
        ///True in case of wish to sort in ascending manner, otherwise
        ///the sort will be descending
        ///<summary>
        public bool Ascending { get; set; }

        ///<summary>
        ///Contain any field type fecha or you can include the word create
        ///<summary>
        public string Property { get; set; }
    }

    ///<summary>
    ///Configuration pagination and sorting of results
    ///<summary>
    public class CFDIPagingParams
    {
        ///<summary>
        ///half-way pagination
        ///<summary>
        public int PageSize { get; set; }

        ///<summary>
        ///Search Number 
        ///<summary>
        public int PageNumber { get; set; }

        ///<summary>
        ///Sorting fields
        ///<summary>
        public List<CFDIOrderParams> OrderParams { get; set; }
    }

    ///<summary>
    ///Object containing information for the search
    ///<summary>
    public class CFDIRequest
    {
        ///<summary>
        ///List of UUID's search
        ///<summary>
        public List<String> Uuids { get; set; }

        ///<summary>
        ///Configuration pagination and sorting
        ///<summary>
        public CFDIPagingParams PagingParams { get; set; }
    }
}
