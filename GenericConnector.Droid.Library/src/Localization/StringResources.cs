using System.Resources;
using System.Globalization;
using System.Reflection;

namespace GenericConnector.Droid.Localization
{
	/// <summary>
	///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
	/// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
	// à l'aide d'un outil, tel que ResGen ou Visual Studio.
	// Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis relancez ResGen
	// avec l'option /str ou régénérez votre projet VS.
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class StringResources {
		
		/// <summary>
		/// Created on first access and reused for every lookup.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;
		
		/// <summary>
		/// Null means lookups use the current thread's UI culture.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal StringResources() {
		}
		
		/// <summary>
		///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				// Not locked; a race may build two managers, which is harmless because they read
				// the same resources.
				if (object.ReferenceEquals(resourceMan, null)) {
					// The base name must match the embedded .resources name, or every lookup
					// returns null.
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GenericConnector.Droid.Localization.StringResources", typeof(StringResources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>
		///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
		///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		/// <summary>
		///   Recherche une chaîne localisée semblable à Problème lors de l&apos;ajout du compte.
		/// </summary>
		internal static string error_add_account {
			get {
				// Falls back to the neutral resources when the culture has no entry; null when the
				// key is missing everywhere.
				return ResourceManager.GetString("error_add_account", resourceCulture);
			}
		}
        
        /// <summary>
		///   Recherche une chaîne localisée semblable à Fournissez les informations de connection.
		/// </summary>
		internal static string error_no_connection {
			get {
				// Key names must match the .ResX entries exactly.
				return ResourceManager.GetString("error_no_connection", resourceCulture);
			}
		}
        
        /// <summary>
		///   Recherche une chaîne localisée semblable à Problème lors de la suppression du compte.
		/// </summary>
		internal static string error_remove_account {
			get {
				return ResourceManager.GetString("error_remove_account", resourceCulture);
			}
		}
		
		/// <summary>
		///   Recherche une chaîne localisée semblable à Problème lors de la mise à jour du compte.
		/// </summary>
		internal static string error_update_account {
			get {
				return ResourceManager.GetString("error_update_account", resourceCulture);
			}
		}
	}
}
