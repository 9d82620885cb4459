/*
 * Tracks which named popups have been shown and stores the names as a string array in one EasySave
 * file without a CRC check. Awake deletes that file first when deleteSaveData is set, then loads
 * any saved names; a failed load deletes the file. MarkPopupAsShown changes only the in-memory
 * list, which reaches disk when Reset or SaveLevelData calls SavePopupsData.
 */
using UnityEngine;
using System.Collections.Generic;

public class PersistentShowOncePopupData : MonoBehaviour
{
	#region Public Data

	public bool alwaysShow;
	public bool deleteSaveData;

	#endregion

	#region Inner Class(s)
	#endregion

	#region Private vars
	List<string> popupsShown = new List<string>();

	private string saveFileName = "popupsShownList";
	#endregion

	#region Public Functions
	#endregion

	#region Protected vars
	#endregion

	#region Private Functions
	private void Awake()
	{
		if(deleteSaveData)
		{
			EasySave.crcCheckOn = false;
			if(EasySave.fileExists(saveFileName))
			{
				EasySave.crcCheckOn = false;
				EasySave.deleteFile(saveFileName);
			}
		}

		LoadPopupsData();
	}

	public void Reset()
	{
		popupsShown.Clear();
		SavePopupsData();
	}

	private void SavePopupsData()
	{
		EasySave.crcCheckOn = false;

		// An empty list removes the file instead of writing an empty array, so the next load finds
		// no file and starts empty.
		if(popupsShown.Count == 0)
		{
			EasySave.crcCheckOn = false;
			if(EasySave.fileExists(saveFileName))
			{
				EasySave.deleteFile(saveFileName);
			}
			return;
		}

		string[] popupNamesToAdd = popupsShown.ToArray();
		EasySave.save(popupNamesToAdd, saveFileName, EasySave.Mode.Overwrite);
	}

	private void SaveLevelData()
	{
		SavePopupsData();
	}

	private void LoadPopupsData()
	{
		if(!EasySave.fileExists(saveFileName))
		{
			return;
		}
		
		try
		{
			string[] popupNames = EasySave.loadStringArray(saveFileName);
			if(popupNames != null && popupNames.Length > 0)
			{
				popupsShown.AddRange(popupNames);
			}
		}
		
		// if any errors are encountered while loading, the corrupt file will be deleted.
		catch(System.Exception)
		{
			EasySave.deleteFile(saveFileName);
		}
	}

	public bool HasShownPopup(string popupName)
	{
		// alwaysShow takes effect only in debug builds, where every popup reports as not yet
		// shown.
		if(alwaysShow && Debug.isDebugBuild)
		{
			return false;
		}
		return popupsShown.Contains(popupName);
	}

	public void MarkPopupAsShown(string popupName)
	{
		// Duplicate names are skipped, so each popup appears once in the saved list.
		if(!popupsShown.Contains(popupName))
		{
			popupsShown.Add(popupName);
		}
	}
	#endregion
}
