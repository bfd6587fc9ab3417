using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IOLicence
{
    /// <summary>
    /// Licence of this installation. The maker's keys and certificates are not part of these
    /// sources, so no file is authenticated as the maker's and the instance is unlicensed.
    /// </summary>
    public class IOLicence
    {
        /// <summary>
        /// Main private key used to sign distribution files; absent here.
        /// </summary>
        public static RSACryptoServiceProvider VEGAPrivateKey { get { return null; } }

        /// <summary>
        /// Main public key used to check distribution files; absent here.
        /// </summary>
        public static RSACryptoServiceProvider VEGAPublicKey { get { return null; } }

        /// <summary>
        /// Trusted certificates for a purpose; none without the maker's certificates.
        /// </summary>
        public static X509Certificate2[] GetPublicCertificates(string purpose)
        {
            return new X509Certificate2[0];
        }

        public string LicenceID { get; private set; } = "";

        /// <summary>
        /// Holder of the licence.
        /// </summary>
        public string Name { get; private set; } = "";
    }

    /// <summary>
    /// Marks a right that needs the named plug-in to be licensed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class PluginNameAttribute : Attribute
    {
        public string PluginName { get; private set; }

        public PluginNameAttribute(string pluginName)
        {
            PluginName = pluginName;
        }
    }
}
