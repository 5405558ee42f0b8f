/*
 * Background-highlight selectable button whose data is one LevelSelectPModel data source.
 */
using UnityEngine;


public class ListDataSourceButton : SelectableBgButton<LevelSelectPModel.DataSources>
{
}
