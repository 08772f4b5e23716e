/*
 * Request and Polling each take one parameter string, and only Request returns a result.
 */
using IxreNex.SATWebServices.Entities.Request;

namespace IxreNex.SATWebServices.Interfaces
{
    public interface IQueryServices
    {
        RequestResponse Request(string parameters);

        void Polling(string parameters);
    }
}
