/*
 * Plain value holder for an encrypted version string, a product category, a model code and a
 * numeric destinations code.
 */
namespace Lorvolin.Bus.Asx.FW.Common
{
    public struct InstallationInfo
    {
        public string EncryptedVersion;
        public string ProductCategory;
        public string ModelCode;
        public int DestinationsCode;
    }
}
