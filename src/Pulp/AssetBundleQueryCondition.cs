/*
 * Conditions over asset bundle queries, used to choose which queries to wait for. The composite
 * condition combines its child conditions according to its type. The type condition passes any
 * query whose runtime type is T or derives from T, and three subclasses fix T to each queriable
 * component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pulp
{
	public abstract class AssetBundleQueryCondition : Condition<AssetBundleQuery>
	{
	}

	public class CompositeAssetBundleQueryCondition : AssetBundleQueryCondition
	{
		public CompositeConditionType type;
		public List<AssetBundleQueryCondition> conditions;

		protected override bool InternalTest(AssetBundleQuery query)
		{
			return CompositeConditionTypeUtils.Test(type, conditions, query);
		}
	}

	public class AssetBundleQueryTypeCondition<T> : AssetBundleQueryCondition
	{
		protected override bool InternalTest(AssetBundleQuery query)
		{
			return query is T;
		}
	}
	public class IsQueriableMaterialQueryCondition :
		AssetBundleQueryTypeCondition<AssetBundlesQueriableMaterial> {}
	public class IsQueriableMeshQueryCondition :
		AssetBundleQueryTypeCondition<AssetBundlesQueriableMesh> {}
	public class IsQueriableTextureQueryCondition :
		AssetBundleQueryTypeCondition<AssetBundlesQueriableTexture> {}
}
