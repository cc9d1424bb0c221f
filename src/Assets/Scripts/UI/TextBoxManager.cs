/*
 * Shows tutorial popups one at a time, each time ButtonScript.activePopup is set, using either
 * rows of icons or lines from a text file. A new popup resets textBox to the screen center at
 * scale 0 and grows it by 0.02 per frame. Once it reaches scale 1, GoDown waits half a second and
 * then lets it slide down 9 units per frame toward y 100, pausing while waitingPopup is set. In
 * icon mode each popup also hides recipe tiles behind gray overlays. currentLine indexes
 * textLines, iconLineList and recipeToShowNo together. After the last popup, textBox hides, canvas
 * shows and yesButton takes focus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextBoxManager : MonoBehaviour
{
    /// <summary>
    /// zoom is true while the box is growing. goDown is set only by GoDown and is never cleared
    /// here, but sliding only happens while zoom is false, so each new popup grows first.
    /// </summary>
    private bool zoom, goDown;
    public GameObject textBox, canvas, buttonManager;
    public Button yesButton;

    //Different types of Sprites for panels
    public GameObject[] grayPanels;
    /// <summary>
    /// Twelve overlay slots, one per tile across two panels of six, indexed as tile + panel * 6.
    /// </summary>
    private GameObject[] grayPanelsPlaceholders;

    public GameObject[] recipePanels;
    public Text theText;
    public TextAsset textFile;
    public string[] textLines;

    /// <summary>
    /// Index of the next popup to show, advanced right after that popup is built.
    /// </summary>
    public int currentLine;

    /// <summary>
    /// One entry per icon popup: 0 shows every tile, and n shows only tile n-1 in each panel.
    /// </summary>
    public int[] recipeToShowNo;

    /// <summary>
    /// Unity cannot serialize a list of lists directly, so each row of icons is wrapped in a
    /// serializable class.
    /// </summary>
    [System.Serializable]
    public class ListWrapper
    {
        public List<GameObject> icons;
    }
    public bool iconsOrText = true;
    public float iconsPadding = 150f;
    /// <summary>
    /// Icons spawned for the current popup; they are destroyed before the next popup spawns its
    /// own.
    /// </summary>
    private List<GameObject> currentIconList = new List<GameObject>();

    public List<ListWrapper> iconLineList = new List<ListWrapper>();

    void Start()
    {
        grayPanelsPlaceholders = new GameObject[12];
        if (textFile != null)
        {
            // Splits on '\n' only, so a trailing newline adds an empty last popup, and CRLF files
            // leave '\r' at the end of each line.
            textLines = textFile.text.Split('\n');
        }
        currentLine = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (iconsOrText)
        {
            ImageBasedScripting();
        }
        else
        {
            TextBasedScripting();
        }

    }

    /// <summary>
    /// Changes only the alpha and keeps the RGB. GetComponentsInChildren also returns the object's
    /// own Image, so the root is set twice with the same value.
    /// </summary>
    void SetTransparentUI(GameObject obj,float transparency)
    {
        Color col = obj.GetComponent<Image>().color;
        obj.GetComponent<Image>().color = new Color(col.r, col.g, col.b, transparency);

        Image[] images = obj.GetComponentsInChildren<Image>();
        foreach (Image img in images)
        {
            col = img.color;
            img.color = new Color(col.r, col.g, col.b, transparency);
        }
    }

    void UpdateRecipes()
    {
        for (int i = 0; i < recipePanels.Length; i++)
        {
            RecipeTileScript[] recipeTiles = recipePanels[i].GetComponentsInChildren<RecipeTileScript>();
            for (int j = 0; j < recipeTiles.Length; j++)
            {
                // Example: panel 1, tile 2 gives 2 + 6 = 8.
                int absCount = j + i * 6;
                // This reads recipeToShowNo at currentLine, so it must run before currentLine is
                // incremented.
                if(recipeToShowNo[currentLine] == 0 || recipeToShowNo[currentLine]-1 == j)
                {
                    SetTransparentUI(recipeTiles[j].gameObject, 1);
                    // Unity's object bool conversion is false for missing or destroyed objects, so
                    // the overlay is hidden only if it exists.
                    if(grayPanelsPlaceholders[absCount] != false)
                    {
                        grayPanelsPlaceholders[absCount].SetActive(false);
                    }
                }
                else
                {
                    SetTransparentUI(recipeTiles[j].gameObject, 0);
                    // Tiles 0 to 2 use the first gray sprite and later tiles use the second.
                    if (j < 3)
                    {
                        if (grayPanelsPlaceholders[absCount])
                        {
                            grayPanelsPlaceholders[absCount].SetActive(true);
                        }
                        else
                        {
                            // The overlay is created once as a child of the tile so it follows the
                            // tile, and later popups reuse it through SetActive.
                            grayPanelsPlaceholders[absCount] = Instantiate(grayPanels[0], recipeTiles[j].transform.position, recipeTiles[j].transform.rotation, recipeTiles[j].transform);
                        }
                    }
                    else
                    {
                        if (grayPanelsPlaceholders[absCount])
                        {
                            grayPanelsPlaceholders[absCount].SetActive(true);
                        }
                        else
                        {
                            grayPanelsPlaceholders[absCount] = Instantiate(grayPanels[1], recipeTiles[j].transform.position, recipeTiles[j].transform.rotation, recipeTiles[j].transform);
                        }
                    }
                    // The tile was just faded to alpha 0, so the overlay is set back to fully
                    // opaque.
                    SetTransparentUI(grayPanelsPlaceholders[absCount], 1);
                }
            }
        }
    }
    void ImageBasedScripting()
    {
        // Runs once for each activePopup request, because the flag is cleared below.
        if (currentLine < iconLineList.Count && buttonManager.GetComponent<ButtonScript>().activePopup)
        {
            UpdateRecipes();
            zoom = true;
            textBox.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            textBox.transform.localScale = new Vector3(0, 0, 0);

            float newPadding = 0;
            for (int i = 0; i < currentIconList.Count; i++)
            {
                Destroy(currentIconList[i]);
            }
            for (int i = 0; i < iconLineList[currentLine].icons.Count; i++)
            {
                // Centers the row on the box. Example: with 3 icons and padding 150, the offsets
                // are (-1+i)*150, giving -150, 0 and 150.
                GameObject newIcon = Instantiate(iconLineList[currentLine].icons[i], textBox.transform.position +
                    new Vector3(((-((iconLineList[currentLine].icons.Count-1) / 2f) + i) * iconsPadding), 0
                    , 0), textBox.transform.rotation, textBox.transform);
                currentIconList.Add(newIcon);
                newPadding += iconsPadding;
            }

            currentLine += 1;
            // Without clearing the flag, the popup would restart every frame.
            buttonManager.GetComponent<ButtonScript>().activePopup = false;
        }
        if (zoom == true)
        {
            // At 0.02 per frame, scale 1 is reached after about 50 frames.
            if (textBox.transform.localScale.x >= 1.0f)
            {
                zoom = false;
                //Wait briefly, then Go Down
                StartCoroutine(GoDown());
            }
            else
            {
                textBox.transform.localScale += new Vector3(0.02f, 0.02f, 0.0f);
            }
        }
        else
        {
            if (goDown == true)
            {
                if (!buttonManager.GetComponent<ButtonScript>().waitingPopup)
                {
                    // Moves 9 units per frame and stops once y drops to 100 or below.
                    if (textBox.transform.position.y > 100)
                        {
                            textBox.transform.position -= new Vector3(0.0f, 9.0f, 0.0f);
                        }
                }


            }
        }

        // Stays true on every later frame, so the hide and focus calls repeat each frame.
        if (currentLine == iconLineList.Count)
        {
            textBox.SetActive(false);
            canvas.SetActive(true);
            yesButton.Select();
        }
    }

    void TextBasedScripting()
    {
        if (currentLine < textLines.Length && buttonManager.GetComponent<ButtonScript>().activePopup)
        {
            zoom = true;
            textBox.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            textBox.transform.localScale = new Vector3(0, 0, 0);
            theText.text = textLines[currentLine];
            currentLine += 1;
            buttonManager.GetComponent<ButtonScript>().activePopup = false;
        }
        if (zoom == true)
        {
            if (textBox.transform.localScale.x >= 1.0f)
            {
                zoom = false;
                //Wait briefly, then Go Down
                StartCoroutine(GoDown());
            }
            else
            {
                textBox.transform.localScale += new Vector3(0.02f, 0.02f, 0.0f);
            }
        }
        else
        {
            if (goDown == true)
            {
                if (!buttonManager.GetComponent<ButtonScript>().waitingPopup)
                {
                    if (textBox.transform.position.y > 100)
                    {
                        textBox.transform.position -= new Vector3(0.0f, 9.0f, 0.0f);
                    }
                }


            }
        }

        // The text mode end condition, the same as in the icon mode.
        if (currentLine == textLines.Length)
        {
            textBox.SetActive(false);
            canvas.SetActive(true);
            yesButton.Select();
           
        }
    }
    /// <summary>
    /// Started when the box finishes growing. After 0.5 seconds, if the tutorial is active, it
    /// re-enables movement for the first four players, then allows the slide down.
    /// </summary>
    IEnumerator GoDown()
    {
        yield return new WaitForSeconds(.5f);

        if (TutorialManager.Instance.tutorial)
        {
            for (int i = 0; i < 4; i++)
            {
                InGameManager.Instance.players[i].GetComponent<PlayerController>().canMove = true;
            }
        }

        goDown = true;
    }

}
