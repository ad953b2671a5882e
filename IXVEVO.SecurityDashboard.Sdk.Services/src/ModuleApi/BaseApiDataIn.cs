using System;

namespace IXVEVO.SecurityDashboard.Sdk.Services.ModuleApi
{
    /// <summary>Base Class for various types of API Data Object.</summary>
    public abstract class BaseApiDataIn
    {
        /// <summary> ID of the API being called.</summary>
        public Guid ApiId { get; set; }

        public BaseApiDataIn(Guid apiId)
        {
            this.ApiId = apiId;
        }

        /// <summary> Default implementation to provide data sent to ModuleApi Service, from a helper service object.</summary>
        /// <returns></returns>
        public virtual string GetData()
        {
            // Default for subclasses with no payload: an empty string, not null.
            return "";
        }
    }
}
