namespace Jalmebex.PhonoWriter.Shared.Resources {
    using System;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings_fr {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings_fr() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Jalmebex.PhonoWriter.Shared.Resources.Strings.fr", typeof(Strings_fr).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une instance est déjà en cours d&apos;exécution.
        /// </summary>
        public static string AlertAlreadyRunning {
            get {
                return ResourceManager.GetString("AlertAlreadyRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Il semble qu&apos;un des fichiers soit corrompu, il vaut mieux réinstaller l&apos;application..
        /// </summary>
        public static string AlertReinstall {
            get {
                return ResourceManager.GetString("AlertReinstall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Migration 1 : Création de la table de Version.
        /// </summary>
        public static string DatabaseMigration0 {
            get {
                return ResourceManager.GetString("DatabaseMigration0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Migration 2 : Création des tables &quot;Words&quot; et &quot;Words_abreviations&quot;.
        /// </summary>
        public static string DatabaseMigration1 {
            get {
                return ResourceManager.GetString("DatabaseMigration1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Migration 3 : Création de la table &quot;Unknown_Words&quot;.
        /// </summary>
        public static string DatabaseMigration2 {
            get {
                return ResourceManager.GetString("DatabaseMigration2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Migration 4 : Création de la table &quot;UserDictionary&quot;.
        /// </summary>
        public static string DatabaseMigration3 {
            get {
                return ResourceManager.GetString("DatabaseMigration3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Migration 5 : Création des tables FTS pour &quot;UserDictionary&quot;.
        /// </summary>
        public static string DatabaseMigration4 {
            get {
                return ResourceManager.GetString("DatabaseMigration4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Migration 6 : Contexte proche d&apos;utilisateur pour les Ngrams.
        /// </summary>
        public static string DatabaseMigration5 {
            get {
                return ResourceManager.GetString("DatabaseMigration5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Migration 7 : Applications des Ngrams utilisateur.
        /// </summary>
        public static string DatabaseMigration6 {
            get {
                return ResourceManager.GetString("DatabaseMigration6", resourceCulture);
            }
        }
    }
}
