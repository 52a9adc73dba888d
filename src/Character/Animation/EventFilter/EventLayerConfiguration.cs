using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Character.Animation.EventFilter
{
    /// <summary>
    /// Maps animation event layers to categories and back. One asset is loaded from Resources and
    /// shared through Instance.
    /// </summary>
    public class EventLayerConfiguration : ScriptableObject
    {
        #region Member variables

        private const string ResourcesPath = "EventLayerConfiguration";
        private static EventLayerConfiguration _instance;
        [SerializeField]
        public EventLayerCategoryDefinition[] LayerDefinitions;

        private Dictionary<string, string> _layerToCategoryDictionary;
        private Dictionary<string, string[]> _categoryToLayers;

        #endregion
        #region Properties

        public static EventLayerConfiguration Instance
        {
            get
            {
                if (_instance == null)
                {
                    // This returns null when no asset named EventLayerConfiguration is under a
                    // Resources folder. Callers then get null from Instance.
                    _instance = Resources.Load<EventLayerConfiguration>(ResourcesPath);
                }

                return _instance;
            }
        }

        #endregion


        #region Functions

        /**<summary>
         * Returns the category that belongs to the provided layer.
         * </summary>
         * <param name="layer">The layer to find its category.</param>
         * <returns>The category. Null if the layer does not have a category.</returns>
         */
        public string GetCategoryForLayer(string layer)
        {
            if (string.IsNullOrEmpty(layer))
            {
                return null;
            }

            if (_layerToCategoryDictionary == null)
            {
                // The lookup is built lazily on the first call and cached. ToDictionary throws if
                // the same layer name appears in two categories or twice in one.
                _layerToCategoryDictionary = LayerDefinitions.SelectMany(ld => ld.LayerNames.Select(ln => new {CategoryName = ld.CategoryName, LayerName= ln})).ToDictionary(l => l.LayerName, l => l.CategoryName);
            }

            if (!_layerToCategoryDictionary.ContainsKey(layer))
            {
                return null;
            }
            // A layer with no category and a null or empty layer both come back as null.
            return _layerToCategoryDictionary[layer];
        }

        /**<summary>
         * Returns the layers in the given category.
         * </summary>
         * <param name="category">The category to get the layers from.</param>
         */
        public string[] GetLayersForCategory(string category)
        {
            if (string.IsNullOrEmpty(category))
            {
                return new string[0];
            }

            if (_categoryToLayers == null)
            {
                // This throws if two definitions share a CategoryName. The returned array is the
                // stored one, so callers must not modify it.
                _categoryToLayers = LayerDefinitions.ToDictionary(ld => ld.CategoryName, ld => ld.LayerNames);
            }

            if (!_categoryToLayers.ContainsKey(category))
            {
                return new string[0];
            }
            return _categoryToLayers[category];
        }

        /**<summary>
         * Returns all layers in the category the given layer belongs to.
         * </summary>
         * <param name="layer">The layer to get all other layers in its category.</param>
         */
        public string[] GetEnclosingCollectionForLayer(string layer)
        {
            // An unknown layer gives a null category, and that yields an empty array instead of
            // throwing.
            return GetLayersForCategory(GetCategoryForLayer(layer));
        }

        /**<summary>
         * Specifies if the given layer exists in this configuration.
         * </summary>
         * <param name="layer">The layer to check.</param>
         */
        public bool HasLayer(string layer)
        {
            // A layer whose category name is empty counts as absent.
            return !string.IsNullOrEmpty(GetCategoryForLayer(layer));
        }

        #endregion

        #region Inner types

        [Serializable]
        public struct EventLayerCategoryDefinition
        {
            public string CategoryName;
            public string[] LayerNames;
        }

        #endregion
    }

}
