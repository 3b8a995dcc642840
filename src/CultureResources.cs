using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace LittlePlanetOnDesk
{
    /// <summary>
    /// CultureResources.cs: __CODEGENIUS__ generated class file
    /// </summary>
    class CultureResources
    {
        private static ObjectDataProvider provider;

        /// <summary>
        /// Microsoft.Test.CodeGeneration.CodePackage.Templates.WPF.ResourceAccessTemplate.cs.vm: Resource Manager Shim, can be used for creation of instance objects of the resource manager class.
        /// </summary>
        public Properties.Resources GetResourceInstance()
        {
            // Each call returns a new instance.
            return new Properties.Resources();
        }

        /// <summary>
        /// Microsoft.Test.CodeGeneration.CodePackage.Templates.WPF.ResourceManagerTemplate.cs.vm: Life-Time Management of ObjectDataProvider.
        /// </summary>
        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                // The provider is looked up once the application exists and is then cached. It
                // stays null while Application.Current is null.
                if ((provider == null) && (Application.Current != null))
                    provider = ((ObjectDataProvider)(Application.Current.FindResource("ResourcesInstance")));
                return provider;
            }
        }

        /// <summary>
        /// Microsoft.Test.CodeGeneration.CodePackage.Templates.WPF.ResourceManagerTemplate.cs.vm: Override of culture in Resource manager class.
        /// </summary>
        public static void ChangeCulture(CultureInfo culture)
        {
           LittlePlanetOnDesk.Properties.Resources.Culture = culture;
           // Refresh makes bindings that go through the provider read the resources again in the
           // new culture.
           ResourceProvider.Refresh();
          
        }
    }
}
