/*
 * Interface whose one property gets or sets a LanguageSourceData.
 */
namespace I2.Loc
{
    using UnityEngine;
	
	public interface ILanguageSource
	{
		LanguageSourceData SourceData { get; set; }
	}
}
