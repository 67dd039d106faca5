using System.Collections.Generic;
using UnityEngine;

/// <summary> A content-loader composed by multiple children content-loaders. </summary>
public class CompositeContentLoader : CompositeContentLoaderBase
{
    [SerializeField]
    List<ContentLoader> loaders = new List<ContentLoader>();

    /// <summary>
    /// Null and duplicate entries are tolerated because ExecuteLoaders skips them.
    /// </summary>
    public override IEnumerable<ContentLoader> GetChildLoaders() { return loaders; }
}
