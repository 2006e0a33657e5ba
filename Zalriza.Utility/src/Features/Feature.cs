/*
 * A tree of named features addressed by dotted paths. QueryFeature walks one level for each
 * segment, starting from the node's children, and returns null at the first segment with no child
 * of that name. With duplicate names, the first child wins.
 */
using System;
using System.Collections.Generic;

namespace Zalriza.Utility.Features
{
    public class Feature
    {
        public string Name { get; set; }

        public List<Feature> SubFeatures { get; set; }

        public Feature(string name)
        {
            Name = name;
            SubFeatures = new List<Feature>();
        }

        public bool ContainsFeature(string featureName)
        {
            return QueryFeature(featureName) != null;
        }

        public Feature QueryFeature(string featureName)
        {
            var feature = this;

            foreach (var name in featureName.Split('.'))
            {
                Feature subFeature = null;
                foreach (var f in feature.SubFeatures)
                {
                    if (f.Name == name)
                    {
                        subFeature = f;
                        break;
                    }
                }
                if (subFeature == null)
                {
                    return null;
                }
                feature = subFeature;
            }
            return feature;
        }
    }
}
