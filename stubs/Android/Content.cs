// Stand-in do Mono.Android (Android.Content): Context, SharedPreferences e PackageManager, só o que o app chama.
// SharedPreferences: um arquivo XML por nome em $HOME/shared_prefs/; pacote e versão lidos do
// AndroidManifest.xml copiado para AppContext.BaseDirectory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    public class Context
    {
        public Context ApplicationContext
        {
            // Returns this same object, whereas Android returns the process-wide application
            // context, which can differ from the context it is asked on.
            get { return this; }
        }

        public string PackageName
        {
            get { return PM.PackageManager.Manifesto().Attribute("package").Value; }
        }

        public PM.PackageManager PackageManager
        {
            get { return new PM.PackageManager(); }
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            string pasta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "shared_prefs");
            return new Preferencias(Path.Combine(pasta, name + ".xml"));
        }

        // Arquivo no formato do Android: <map><string name="chave">valor</string></map>
        class Preferencias : ISharedPreferences, ISharedPreferencesEditor
        {
            static readonly object trava = new object();
            readonly string arquivo;
            readonly Dictionary<string, string> alteracoes = new Dictionary<string, string>();

            public Preferencias(string arquivo)
            {
                this.arquivo = arquivo;
            }

            XDocument Le()
            {
                return File.Exists(arquivo) ? XDocument.Load(arquivo) : new XDocument(new XElement("map"));
            }

            public string GetString(string key, string defValue)
            {
                lock (trava)
                {
                    // Only string entries are searched, so a key stored as another type returns
                    // defValue here, where Android throws ClassCastException.
                    XElement e = Le().Root.Elements("string").FirstOrDefault(x => (string)x.Attribute("name") == key);
                    return e == null ? defValue : e.Value;
                }
            }

            public ISharedPreferencesEditor Edit()
            {
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                alteracoes[key] = value;
                return this;
            }

            public bool Commit()
            {
                lock (trava)
                {
                    XDocument doc = Le();
                    foreach (KeyValuePair<string, string> a in alteracoes)
                    {
                        doc.Root.Elements("string").Where(x => (string)x.Attribute("name") == a.Key).Remove();
                        doc.Root.Add(new XElement("string", new XAttribute("name", a.Key), a.Value));
                    }
                    alteracoes.Clear();
                    Directory.CreateDirectory(Path.GetDirectoryName(arquivo));
                    doc.Save(arquivo);
                    return true;
                }
            }
        }
    }
}

namespace Android.Content.PM
{
    public class PackageInfo
    {
        public string VersionName;
    }

    public class PackageManager
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        internal static XElement Manifesto()
        {
            return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;
        }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            XElement m = Manifesto();
            if ((string)m.Attribute("package") != packageName)
                throw new ArgumentException("Pacote não instalado: " + packageName);
            return new PackageInfo { VersionName = (string)m.Attribute(android + "versionName") };
        }
    }
}
