using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A menu button for SelectionSystem's keyboard navigation: the highlight shows while it is selected,
/// and Clicked raises the button's click.
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonScript : MonoBehaviour
{
    public GameObject highlight;

    public bool isSelected { get; private set; }

    public void EnterButton()
    {
        setSelected(true);
    }

    public void LeaveButton()
    {
        setSelected(false);
    }

    public void SelectedButton()
    {
        setSelected(true);
    }

    public void Clicked()
    {
        GetComponent<Button>().onClick.Invoke();
    }

    void setSelected(bool selected)
    {
        isSelected = selected;
        if (highlight)
            highlight.SetActive(selected);
    }
}
