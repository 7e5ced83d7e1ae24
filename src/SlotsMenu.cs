/*
 * Load menu that lists the save files of the current saver version, newest first, one slot row
 * each. Each time it is enabled, it clears the rows and rebuilds them a frame later. Slot rows
 * call back into it to load, delete or share a save, and each of these turns the slot name and
 * version into a path through SaveManager.PathFromSaveName. Deleting takes two steps: the chosen
 * slot is held in fields until the confirm button runs the deletion and rebuilds the list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SlotsMenu : MonoBehaviour
{
    public GameObject SlotPrefab;
    public GameObject EmptyRow;
    public Transform Content;
    public GameObject LoadingPanel;
    public GameObject LoadOrNewCanvas;
    public GameObject ConfirmDeletePopup;
    public GameObject DarkPanel;
    public ScrollRect ScrollRect;

    /// <summary>
    /// Slot awaiting confirmation; set by OnDeleteClicked and used by OnConfirmDeleteClicked.
    /// </summary>
    private string _slotToDelete;
    private int _slotToDeleteVersion;

    private void OnEnable()
    {
        StartCoroutine(ClearAndLoad());
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            gameObject.SetActive(false);
            LoadOrNewCanvas.SetActive(true);
        }
    }

    private void ClearList()
    {
        // Walks the children backwards so that destroying one doesn't shift the indices still to
        // be visited. A child named "Empty" is kept and shown again.
        for (int i = Content.childCount - 1; i >= 0; i--)
        {
            var t = Content.GetChild(i);
            if (!t.name.Equals("Empty"))
                DestroyImmediate(t.gameObject);
            else
                t.gameObject.SetActive(true);
        }
    }

    private void LoadList()
    {
        var saves = SaveManager.FindOrderedSaves();
        // EmptyRow is hidden only when at least one save exists.
        if(saves.Count > 0)
            EmptyRow.SetActive(false);

        foreach (var save in saves)
        {
            string saveName = Path.GetFileName(save);
            DateTime lastWriteDate = File.GetLastWriteTime(save);
            var sizeText = FileUtils.BytesToString(save);

            // Every listed file has the current saver version. Stripping the length of that
            // version and of GameSaveExtension, plus one more character, leaves the save name;
            // saverVersion is the text between the two.
            var saveStripped = saveName.Substring(0, saveName.Length - (SaveManager.SAVER_VERSION + Consts.GameSaveExtension).Length - 1);
            var saverVersion = saveName.Substring(saveStripped.Length + 1, saveName.Length - saveStripped.Length - Consts.GameSaveExtension.Length - 1);

            Debug.Log("save: " + saveStripped + " " + saverVersion);

            var go = Instantiate(SlotPrefab, Content);
            var slotUI = go.GetComponent<SlotUI>();
            slotUI.SaveName = saveStripped;
            slotUI.SaveNameText.text = saveStripped;
            slotUI.SlotsMenu = this;
            slotUI.SaverVersion = int.Parse(saverVersion);
            // The date uses the invariant culture, so it reads the same on every device locale.
            slotUI.DateText.text = "[" + lastWriteDate.ToString("MM/dd/yyyy HH:mm", CultureInfo.InvariantCulture) + "]";
            slotUI.SizeText.text = sizeText;
        }
        StartCoroutine(ScrollToTop());
    }

    private System.Collections.IEnumerator ScrollToTop()
    {
        // Waits two frame ends before scrolling to the top, which is (0, 1) in normalized scroll
        // coordinates.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        ScrollRect.normalizedPosition = new Vector2(0, 1);
    }

    public void OnBackClicked()
    {
        Analytics.LogEvent("back from slots menu");
        gameObject.SetActive(false);
        LoadOrNewCanvas.SetActive(true);
    }

    public void OnSlotClicked(string slotname, int saverVersion)
    {
        Analytics.LogEvent("slot clicked");
        LoadingPanel.SetActive(true);
        // This menu is passed as the MonoBehaviour that LoadGame hands on to MapsManager.LoadMap.
        SaveManager.Instance.LoadGame(SaveManager.PathFromSaveName(slotname, saverVersion), this);
    }

    public void OnDeleteClicked(string slotname, int saverVersion)
    {
        _slotToDelete = slotname;
        _slotToDeleteVersion = saverVersion;

        DarkPanel.SetActive(true);
        ConfirmDeletePopup.SetActive(true);
    }

    private void Delete(string slotname, int saverVersion)
    {
        Analytics.LogEvent("delete slot clicked");
        var pathToDelete = SaveManager.PathFromSaveName(slotname, saverVersion);
        File.Delete(pathToDelete); 
        StartCoroutine(ClearAndLoad());
    }

    public void OnConfirmDeleteClicked()
    {
        Delete(_slotToDelete, _slotToDeleteVersion);

        DarkPanel.SetActive(false);
        ConfirmDeletePopup.SetActive(false);
    }
    
    public void OnShareClicked(string slotname, int saverVersion)
    {
        Analytics.LogEvent("share slot clicked");
        new NativeShare()
            .AddFile(SaveManager.PathFromSaveName(slotname, saverVersion))
            .SetText(slotname + "." + saverVersion)
            .SetTitle("Share Level")
            .SetSubject("Super Scrap Sandbox")
            .Share();
    }

    private System.Collections.IEnumerator ClearAndLoad()
    {
        ClearList();
        yield return new WaitForEndOfFrame();
        LoadList();
    }
}
