/*
 * Fetches remote event settings when enabled, as long as a flag persisted in PlayerPrefs allows
 * it, and merges them into EventMap on top of defaults set in Awake. The response text is cut into
 * key/value pairs by plain string splitting, and onSpecialEvent is raised once parsing succeeds. A
 * "SystemCheck" entry that parses as a bool overwrites the persisted flag, so a fetched value can
 * turn off later fetches. Awake runs before OnEnable on the same object, so the defaults and the
 * static instance are in place before any response is handled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClownEvents : MonoBehaviour
{
    private static ClownEvents _instance;
    [SerializeField] private string url = "https://sheets.googleapis.com/v4/spreadsheets/YOUR_SPREADSHEET_ID?key=YOUR_API_KEY&ranges=a1:e2&fields=sheets(data.rowData.values.effectiveValue)";
    public Dictionary<string, string> EventMap = new Dictionary<string, string>();
    public static Action onSpecialEvent;


    public static ClownEvents Instance
    {
        get
        {
            return _instance;
        }
    }

    private void FireOnSpecialEvent() {
        if (onSpecialEvent != null) {
            onSpecialEvent();
        }
    }
    
    public bool isEventSystemAvailable
    {
        get
        {
            // Defaults to 1, so fetching stays on until something stores 0.
            return PlayerPrefs.GetInt("isEventSystemAvailable", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("isEventSystemAvailable", value ? 1 : 0);
        }
    }

    private void OnEnable()
    {
        if(isEventSystemAvailable)
            StartCoroutine(WaitForRequest(new WWW(url)));
    }
    private void Awake()
    {
        _instance = this;
        // Replaces the initializer's empty map with defaults, and fetched pairs overwrite matching
        // keys.
        EventMap = new Dictionary<string, string>() {
            { "Event Description", "none" },{"Zombie", "0"},{"Chicken","0"},{"Easter","1"}
        };
    }

    private IEnumerator WaitForRequest(WWW www)
    {
        yield return www;

        // check for errors
        if (www.error == null)
        {
            try
            {
                // If parsing throws, the exception is only logged and FireOnSpecialEvent is
                // skipped.
                Processjson(www.text);
                FireOnSpecialEvent();
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
        else
        {

            Debug.Log(www.error);
        }
        www.Dispose();
    }
    private void Processjson(string jsonString)
    {

        // Piece 0 is the text before the first "values" token and holds no cells, which is why the
        // loop below starts at i = 1.
        string[] allData = jsonString.Split(new[] { "values" }, StringSplitOptions.None);
        List<string[]> rowCells = new List<string[]>();
        List<string[]> cellParts = new List<string[]>();

        foreach (var data in allData)
        {
            // Index 0 of each split is the lead-in before the first typed value, so the inner loop
            // starts at j = 1.
            rowCells.Add(data.Split(new[] { "stringValue", "numberValue", "boolValue" }, StringSplitOptions.None));
        }
        for (int i = 1; i < rowCells.Count; i++)
            for (int j = 1; j < rowCells[i].Length; j++)
            {

                // After this split, index [1] of each fragment holds the bare value without its
                // quotes or separator.
                cellParts.Add(rowCells[i][j].Split(new[] { "\": \"", "\"\n", "\": ", "\n" }, StringSplitOptions.None));
            }
        // Cells are read as keys in the first half and values in the second, pairing cell i with
        // cell limit + i. For example, 4 cells give limit 2, pairing 0 with 2 and 1 with 3. With 5
        // cells, limit is also 2 and cell 4 is ignored.
        int limit = cellParts.Count / 2;
        for (int i = 0; i < limit; i++)
        {
            if (!EventMap.ContainsKey(cellParts[i][1]))
                EventMap.Add(cellParts[i][1], cellParts[limit + i][1]);
            else
                EventMap[cellParts[i][1]] = cellParts[limit + i][1];
        }
        if (EventMap.Count > 0 && EventMap.ContainsKey("SystemCheck"))
        {
            // TryParse resets its out value when it fails, but the flag is assigned only on
            // success, so unparsable text leaves it unchanged.
            bool value = isEventSystemAvailable;
            if (Boolean.TryParse(EventMap["SystemCheck"], out value))
            {
                isEventSystemAvailable = value;
            }
        }
    }
}
