using System;
using System.Collections.Generic;
using System.Windows;

namespace Pridabex.Windows.Source
{
  /// <summary>
  /// An implementation of the ResourceDictionary that
  /// "flattens" the tree of external source dictionaries
  /// to speed up dictionary lookup performance.
  /// </summary>
  public class SharedResourceDictionary : ResourceDictionary
  {
    /// <summary>
    /// The shared dictionaries cache.
    /// </summary>
    private static Dictionary<string, ResourceDictionary> _sharedDictionaries = new Dictionary<string, ResourceDictionary>();

    /// <summary>
    /// Local member of the source uri.
    /// </summary>
    private Uri _sourceUri;

    /// <summary>
    /// Internal flag to determine whether the control
    /// is in design mode.
    /// </summary>
    private static bool IsInDesignMode
    {
      get
      {
        // Designers override the default value of IsInDesignModeProperty to true; at runtime it
        // stays false.
        return (bool) System.ComponentModel.DependencyPropertyDescriptor
                .FromProperty(System.ComponentModel.DesignerProperties.IsInDesignModeProperty, typeof(DependencyObject))
                .Metadata.DefaultValue;
      }
    }

    /// <summary>
    /// Process-wide cache keyed by the upper-cased source string; entries are never removed.
    /// </summary>
    public static Dictionary<string, ResourceDictionary> SharedDictionaries
    {
      get { return _sharedDictionaries; }
    }

    /// <summary>
    /// Gets or sets the uniform resource identifier (URI) 
    /// to load resources from.
    /// </summary>
    public new Uri Source
    {
      get { return IsInDesignMode ? base.Source : _sourceUri; }
      set
      {
        // If this is design mode, then we'll set the
        // base value, because the dynamic loading stuff
        // only works at runtime.
        if(IsInDesignMode)
        {
          base.Source = value;
          return;
        }

        // Stored even when null or empty, so the getter returns what was set.
        _sourceUri = value;

        if(value == null || string.IsNullOrEmpty(value.OriginalString))
        {
          return;
        }

        // Case-insensitive key, but two spellings of the same resource, such as a relative and a
        // pack URI, are cached separately.
        string key = value.OriginalString.ToUpperInvariant();

        // If the dictionary is not yet loaded, load it by setting
        // the source of the base class
        if(!_sharedDictionaries.ContainsKey(key))
        {
          // This actually loads the XAML and looks up the
          // resources.
          base.Source = value;

          // Add it to the cache
          _sharedDictionaries.Add(key, this);
        }
        else
        {
          // The dictionary is already loaded, so just
          // add it from the cache.
          MergedDictionaries.Add(_sharedDictionaries[key]);
        }
      }
    }
  }
}
