using Xamarin.Forms;

namespace GenericConnector
{
    /// <summary>Gives the platform code the app's resources, such as the Entry colours.</summary>
    public class ResourceManager
    {
        private readonly Application application;

        public ResourceManager(Application application)
        {
            this.application = application;
        }

        public object getResource(string key)
        {
            return application.Resources[key];
        }
    }
}
