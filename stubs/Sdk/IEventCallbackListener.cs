// Stand-in for the IGAWorks display ad SDK's callback interface.
namespace IgawDisplayAd.Common
{
    public interface IEventCallbackListener
    {
        void AdLoadSuccess();
        void AdLoadFailed(int errorCode, string errorMessage);
        void AdClose();
    }
}
