using System.ServiceModel;

namespace AxisCommon
{
    /// <summary>
    /// The tour switch published over WCF: starts the tour of a camera or stops it.
    /// </summary>
    [ServiceContract]
    public interface IAutotour
    {
        [OperationContract]
        void EnableAutotour(string host, string username, string password);

        [OperationContract]
        void DisableAutotour(string host);
    }
}
