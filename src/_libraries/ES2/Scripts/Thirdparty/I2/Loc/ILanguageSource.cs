/*
 * Three localization interfaces: get and set of source data, a parameter value looked up by name,
 * and loading an asset of a given type from a bundle path.
 */
using UnityEngine;

namespace I2.Loc
{
	public interface ILanguageSource
	{
		LanguageSourceData SourceData
		{
			get;
			set;
		}
	}

	public interface ILocalizationParamsManager
	{
		string GetParameterValue(string Param);
	}
	
	public interface IResourceManager_Bundles
	{
		Object LoadFromBundle (string path, System.Type assetType);
	}
}
