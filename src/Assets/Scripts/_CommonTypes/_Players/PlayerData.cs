/*
 * Sizes pData to hold one LData for each name in LocalData.DataID.
 */
using UnityEngine;

	[System.Serializable]
	class PlayerData
	{
		public LocalData.LData[] pData;
		
		public PlayerData()
		{
			pData = new LocalData.LData[ System.Enum.GetNames(typeof(LocalData.DataID)).Length ];
		}
	}
