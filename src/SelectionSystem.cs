/*
 * Runs a vertical menu over a list of ButtonScript entries. The Vertical axis moves the highlight
 * with wraparound, Submit clicks the current button, and Cancel clicks the optional back button. A
 * move sends LeaveButton to the old entry and EnterButton to the new one, and SelectedButton goes
 * to the current entry every frame. EnterScene loads a scene by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SelectionSystem : MonoBehaviour
{
    [Tooltip("Optional. Button to be clicked by pressing escape.")]
    public ButtonScript backButton;
    public int buttonIndex = 0;
    public List<ButtonScript> buttons = new List<ButtonScript>();
    /// <summary>
    /// Seconds between axis moves: with 0.25 and a move at time 3.0, the next move is accepted only
    /// after 3.25.
    /// </summary>
    public float coolDown = 0.25f;
    private float timeStamp;







    void OnEnable()
    {
        if (buttons.Count > 0)
        {
            buttons[buttonIndex].EnterButton();
        }


    }
    void Update()
    {
        // Entries whose objects were destroyed are dropped before any indexing.
        buttons.RemoveAll(button => button == null || button.gameObject == null);

        if (buttons.Count == 0)
            return;
        // Pruning the selected last button would leave the index past the end.
        if (buttonIndex >= buttons.Count)
            buttonIndex = buttons.Count - 1;

        // FOR VERTICAL MENU
        if ((coolDown + timeStamp) < Time.time)
        {
            // Only a near-full tilt past -0.9 counts, so partial tilts do nothing.
            if (Input.GetAxis("Vertical") < -0.9f)
            {
                timeStamp = Time.time;
                buttons[buttonIndex].LeaveButton();
                buttonIndex++;
                if (buttonIndex >= buttons.Count)
                {
                    buttonIndex = 0;
                }
                buttons[buttonIndex].EnterButton();
            }
            else if (Input.GetAxis("Vertical") > 0.9f)
            {
                timeStamp = Time.time;
                buttons[buttonIndex].LeaveButton();
                buttonIndex--;
                if (buttonIndex < 0)
                {
                    buttonIndex = buttons.Count - 1;
                }
                buttons[buttonIndex].EnterButton();
            }
        }

        // Submit is checked first, so pressing it together with Cancel clicks only the current
        // button.
        if (Input.GetButtonDown("Submit"))
        {
            buttons[buttonIndex].Clicked();
        }
        else if (backButton != null && Input.GetButtonDown("Cancel"))
        {
            backButton.Clicked();
        }


        buttons[buttonIndex].SelectedButton();

    }

    public void EnterScene(string value)
    {
        if (value == "")
        {
            Debug.Log("null name on scene :(");
            return;
        }

        SceneManager.LoadScene(value);


    }








}
