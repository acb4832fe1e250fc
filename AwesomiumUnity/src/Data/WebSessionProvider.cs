/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace Awesomium.Unity.Data
{
    class WebSessionProvider
    {
        public WebSessionProvider() : base()
        {
        }
    }
}
