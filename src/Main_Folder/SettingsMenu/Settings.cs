/*
 * Builds resolution choices from the display's reported modes. Slider and toggle values stay
 * pending until Apply pushes them to the screen, the quality settings and GameManager, and saves
 * them to Settings.txt. Start collects the options, loads the saved file if one exists, seeds the
 * sliders and toggles, and calls Apply once. Update reads the sliders every frame to refresh the
 * labels and to flash arrow images when a value changes. The file is line-based, so WriteData and
 * ReadData must keep the same field order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour {
    Resolution[] resolutions;
    /// <summary>
    /// Kept in the same "W X H" form as the options so that Contains can match them exactly.
    /// </summary>
    List<string> wantedResolutiuons = new List<string>();
    /// <summary>
    /// Deduplicated "W X H" strings in display order. The resolution slider's value indexes this
    /// list, and Resolution and GetCurrentWidth parse entries back by splitting on spaces.
    /// </summary>
    List<string> options = new List<string>();
    /// <summary>
    /// Tracks options.Count. It is written first to the file so a changed list of resolutions can
    /// be detected on load.
    /// </summary>
    int numOfResolutions;
    int currentResolutionIndex, qualityIndex = 3;
    bool fullScreen = true;
    public Slider resolutionSlider;
    public Slider qualitySlider;
    public Text resolutionText;
    public Text qualityText;
    public Toggle fullScreennToggle;

    public Toggle showHintsToggle;
    public Toggle showFpsToggle;
    bool showHints;
    bool showFps;


    float time = 0.1f;

    /// <summary>
    /// Indices 0 and 1 belong to resolution and indices 2 and 3 to quality; CheckChange hides one
    /// of them briefly when a value changes.
    /// </summary>
    public GameObject[] arrawImages = new GameObject[4];

    /// <summary>
    /// Last seen slider values, as [resolution, quality], which CheckChange compares against.
    /// </summary>
    int[] currentValues = new int[2];


    // Use this for initialization
    void Start() {

        // Stays -1 until the first mode matching the current screen size is found.
        currentResolutionIndex = -1;
        AddCommonResolutions();
        numOfResolutions = 0;
        resolutions = null;
        resolutions = Screen.resolutions;
        showHints = true;
        showFps = true;

        for (int i = 0; i < resolutions.Length; i++)
        {

            string option = resolutions[i].width + " X " + resolutions[i].height;
            // A mode matching the current screen size is listed whether or not it is in the common
            // list; any other mode is listed only if it is common.
            if (resolutions[i].width == Screen.currentResolution.width &&
                resolutions[i].height == Screen.currentResolution.height)
            {
                
                // Screen.resolutions can repeat a size at several refresh rates, so only the first
                // match is recorded. Its index is numOfResolutions taken before AddOption, which
                // is the position that option is about to take.
                if (currentResolutionIndex == -1)
                {
                    currentResolutionIndex = numOfResolutions;
                    
                }

                AddOption(option);
            }
            else if (wantedResolutiuons.Contains(option))
            {
                AddOption(option);
            }


        }


        if (File.Exists("Settings.txt"))
        {
            FileInfo file = new FileInfo("Settings.txt");
            // Clearing the read-only attribute lets WriteData, run later by Apply, overwrite the
            // file.
            file.IsReadOnly = false;
            ReadData();
        }
            // The slider's range runs over option positions 0 to count-1.
            resolutionSlider.maxValue = numOfResolutions - 1;
        

        resolutionSlider.value = currentResolutionIndex;

        qualitySlider.maxValue = 3;
        qualitySlider.value = qualityIndex;


        fullScreennToggle.isOn = fullScreen;
        // Baseline values, so CheckChange does not flash an arrow on the first frame.
        currentValues[0] = currentResolutionIndex;
        currentValues[1] = qualityIndex;

        showHintsToggle.isOn = showHints;
        showFpsToggle.isOn = showFps;

        // Applying once at startup puts the loaded or detected values into effect and rewrites the
        // file.
        Apply();

    }

    // Update is called once per frame
    void Update () {
        time -= Time.deltaTime;
        currentResolutionIndex = Mathf.RoundToInt(resolutionSlider.value);
        qualityIndex = Mathf.RoundToInt(qualitySlider.value);

        // Passing false only refreshes the label, so dragging the slider never changes the real
        // resolution until Apply.
        Resolution(currentResolutionIndex, false);
        CheckChange();
        // After 0.1 s with no change, all four arrows are shown again.
        if (time < 0)
        {
            time = 0.1f;
            for(int i = 0; i < 4; i++)
            {
                arrawImages[i].SetActive(true);
            }
        }
        qualityText.text = "Graphics: " + QualitySettings.names[qualityIndex];
    }

    /// <summary>
    /// Splitting "W X H" on spaces yields three tokens, with width at 0 and height at 2; for
    /// example, "1920 X 1080" gives 1920 and 1080.
    /// </summary>
    public void Resolution(int index, bool set)
    {
        string[] resolution = options[index].Split(' ');
        int width = int.Parse(resolution[0]), height = int.Parse(resolution[2]);
        if (set)
        {
            // Keeps the screen's current full-screen state; Apply sets Screen.fullScreen after
            // this call.
            Screen.SetResolution(width, height, Screen.fullScreen);
        }

        resolutionText.text = "Resolution: " + options[index];

    }

    void AddOption(string option)
    {
        // Skips a string already listed, so duplicates neither grow the list nor the count.
        if (!options.Contains(option))
        {
            numOfResolutions += 1;
            options.Add(option);
        }
    }

    /// <summary>
    /// Applies resolution, full-screen mode and quality, copies the two flags to GameManager,
    /// updates an FpsCounter on this object if one is present, then saves.
    /// </summary>
    public void Apply()
    {
        
        Resolution(currentResolutionIndex, true);

        Screen.fullScreen = fullScreen;

        SetQuality();

        GameManager.Instance.showHints = showHints;
        GameManager.Instance.showFps = showFps;

        if (GetComponent<FpsCounter>() != null)
        {
            GetComponent<FpsCounter>().SetFps(showFps);
        }

        WriteData();
    }

    /// <summary>
    /// The toggle only records the value; nothing changes until Apply.
    /// </summary>
    public void FullScreen(bool isFullScreen)
    {
        fullScreen = isFullScreen;
    }
    public void SetShowHints(bool showHints)
    {
        this.showHints = showHints;
    }

    public void SetShowFps(bool showFps)
    {
        this.showFps = showFps;
    }


    public void SetQuality()
    {
        QualitySettings.SetQualityLevel(qualityIndex);
    }

    /// <summary>
    /// Overwrites the file with six lines: option count, resolution index, full-screen flag,
    /// quality index, hints flag and FPS flag. Each flag is written as 1 or 0.
    /// </summary>
    private void WriteData()
    {
        string path = "Settings.txt";
        StreamWriter writer = new StreamWriter(path, false);
        writer.WriteLine(numOfResolutions);

        writer.WriteLine(currentResolutionIndex);

        if (fullScreen)
        {
            writer.WriteLine(1);
        }
        else
        {
            writer.WriteLine(0);
        }
        writer.WriteLine(qualityIndex);



        if (showHints)
        {
            writer.WriteLine(1);
        }
        else
        {
            writer.WriteLine(0);
        }



        if (showFps)
        {
            writer.WriteLine(1);
        }
        else
        {
            writer.WriteLine(0);
        }

        writer.Close();



    }

    /// <summary>
    /// Reads the lines in WriteData's order. If the saved option count differs from the freshly
    /// built list, it restores the count and returns, leaving every other setting at its detected
    /// or default value.
    /// </summary>
    private void ReadData()
    {
        // Kept because the next read overwrites the field with the saved count.
        int numOfresolutionOnComputer = numOfResolutions;

        string path = "Settings.txt";
        StreamReader reader = new StreamReader(path);
        {
            numOfResolutions = int.Parse(reader.ReadLine());

            if (numOfResolutions != numOfresolutionOnComputer)
            {
                numOfResolutions = numOfresolutionOnComputer;
                reader.Close();
                return;
            }

            currentResolutionIndex = int.Parse(reader.ReadLine());

            int fullScreenInt = int.Parse(reader.ReadLine());
            // Any non-zero value reads as true, as it does for the hints and FPS flags below.
            if (fullScreenInt == 0)
            {
                fullScreen = false;
            }
            else
            {
                fullScreen = true;
            }

            qualityIndex = int.Parse(reader.ReadLine());

            int showHintsInt = int.Parse(reader.ReadLine());
            if (showHintsInt == 0)
            {
                showHints = false;
            }
            else
            {
                showHints = true;
            }
            GameManager.Instance.showHints = showHints;

            int showFpsInt = int.Parse(reader.ReadLine());
            if (showFpsInt == 0)
            {
                showFps = false;
            }
            else
            {
                showFps = true;
            }
            GameManager.Instance.showFps = showFps;


            reader.Close();
        }


    }

    /// <summary>
    /// Returns the width of the selected option. It needs Start to have filled options and set a
    /// valid index first.
    /// </summary>
    public int GetCurrentWidth()
    {
        string[] resolution = options[currentResolutionIndex].Split(' ');
        return int.Parse(resolution[0]);
    }

    /// <summary>
    /// A resolution decrease hides arrow 1 and an increase hides arrow 0; quality works the same
    /// way with arrows 3 and 2. Each change resets the 0.1 s timer that Update uses to reshow the
    /// arrows.
    /// </summary>
    private void CheckChange()
    {
        if(currentValues[0] > currentResolutionIndex)
        {
            arrawImages[1].SetActive(false);
            currentValues[0] = currentResolutionIndex;
            time = 0.1f;
        }
        else if(currentValues[0] < currentResolutionIndex)
        {
            arrawImages[0].SetActive(false);

            currentValues[0] = currentResolutionIndex;
            time = 0.1f;
        }


        if (currentValues[1] > qualityIndex)
        {
            arrawImages[3].SetActive(false);

            currentValues[1] = qualityIndex;
            time = 0.1f;
        }
        else if (currentValues[1] < qualityIndex)
        {

            arrawImages[2].SetActive(false);

            currentValues[1] = qualityIndex;
            time = 0.1f;
        }

    }

    /// <summary>
    /// The strings must match the "W X H" format built in Start exactly, or no mode will match.
    /// </summary>
    void AddCommonResolutions()
    {
        wantedResolutiuons.Add("640 X 480");
        wantedResolutiuons.Add("800 X 600");
        wantedResolutiuons.Add("1024 X 768");
        wantedResolutiuons.Add("1280 X 720");
        wantedResolutiuons.Add("1280 X 800");
        wantedResolutiuons.Add("1280 X 1024");
        wantedResolutiuons.Add("1366 X 768");
        wantedResolutiuons.Add("1440 X 900");
        wantedResolutiuons.Add("1600 X 900");
        wantedResolutiuons.Add("1680 X 1050");
        wantedResolutiuons.Add("1920 X 1080");
        wantedResolutiuons.Add("2560 X 1440");
        wantedResolutiuons.Add("3840 X 2160");
    }
}
