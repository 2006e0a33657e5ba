/*
 * Holds a feature tree under a root node, filled from the value names of the Features registry key
 * under the user's Software key. HasAllFeatures makes every name count as present and creates
 * missing nodes when they are queried. Steps are logged through the shared debug logger.
 */
using System;
using Microsoft.Win32;
using Zalriza.Utility.Debug;

namespace Zalriza.Utility.Features
{
    public class FeatureCollection
    {
        private readonly IDebugLogger _logger = DebugLogger.GetLogger();

        public string ProductRegistryKeyString = "XdPdfSignature";
        public const string FeaturesRegistryKeyString = "Features";

        public bool HasAllFeatures { get; set; }

        private readonly Feature _rootFeature = new Feature("root");

        /// <summary>
        /// Creates any missing parent nodes on the way, but always adds a new leaf, so adding the
        /// same path twice gives a duplicate that QueryFeature never reaches.
        /// </summary>
        public Feature AddFeature(string fullFeatureName)
        {
            var feature = _rootFeature;
            var featureNames = fullFeatureName.Split('.');
            for (var i = 0; i < featureNames.Length - 1; i++)
            {
                var findFeature = feature.QueryFeature(featureNames[i]);
                if (findFeature == null)
                {
                    findFeature = new Feature(featureNames[i]);
                    feature.SubFeatures.Add(findFeature);
                }
                feature = findFeature;
            }
            var newFeature = new Feature(featureNames[featureNames.Length - 1]);
            feature.SubFeatures.Add(newFeature);
            return newFeature;
        }

        public Feature QueryFeature(string featureName)
        {
            var result = _rootFeature.QueryFeature(featureName);
            if (result == null && HasAllFeatures)
            {
                // With HasAllFeatures set, a missing feature is created and added, so later
                // lookups find it in the tree.
                result = AddFeature(featureName);
            }
            return result;
        }

        public bool ContainsFeature(string featureName)
        {
            return HasAllFeatures || _rootFeature.ContainsFeature(featureName);
        }

        /// <summary>
        /// Only value names are read, each as a dotted feature path; the values are ignored.
        /// Returns false without changes when the key can't be opened.
        /// </summary>
        public bool LoadFromRegistry()
        {
            using (var key = OpenRegistryKey())
            {
                if (key == null)
                {
                    _logger.Log("打开特性列表注册表键失败");
                    return false;
                }
                var valueNames = key.GetValueNames();
                foreach (var valueName in valueNames)
                {
                    _logger.Log(String.Format("添加特性[{0}]", valueName));
                    AddFeature(valueName);
                }
                return true;
            }
        }

        /// <summary>
        /// Creates the product key when it is missing but not the Features key, so the result is
        /// null until Features exists. The returned key is disposed by the caller.
        /// </summary>
        private RegistryKey OpenRegistryKey()
        {
            using (var softRrKey = Registry.CurrentUser.OpenSubKey("Software", true))
            {
                if (softRrKey == null)
                {
                    return null;
                }
                _logger.Log("已打开Software注册表键");
                using (var zyRrKey = softRrKey.OpenSubKey(ProductRegistryKeyString, true) ??
                                softRrKey.CreateSubKey(ProductRegistryKeyString, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    if (zyRrKey == null)
                    {
                        return null;
                    }
                    _logger.Log("已打开XdPdfSignature注册表键");
                    var key = zyRrKey.OpenSubKey(FeaturesRegistryKeyString, true);
                    return key;
                }
            }
        }
    }
}
