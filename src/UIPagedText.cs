/*
 * Shows a localized text in a TextMesh Pro box one page at a time, with a page counter and a sound
 * for show, hide and each page turn. ShowPagedTextUI fills the box from the Dialogue System's
 * localized text table, sets page 1 and starts RefreshCo. One frame later, Refresh re-applies page
 * 1 and reveals the counter.
 */
using System.Collections;
using AudioToolKit;
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;

public class UIPagedText : MonoBehaviour
{
    [TextArea(3, 50)]
    public string text;
    public TextMeshProUGUI textBox;
    public TextMeshProUGUI pageNumbersBox;
    public string pageNumbersStringFormat;

    public string soundNameShow;
    public string soundNameHide;
    public string soundNameNext;
    public string soundNamePrevious;

    [SerializeField]
    protected int currentPage;
    [HideInInspector]
    public bool showing;

    public int CurrentPage
    {
        get { return currentPage; }
        set
        {
            // Values equal to the current page, below 1 or beyond the laid-out page count are
            // ignored. With 3 pages, setting 4 does nothing.
            if (value == currentPage || value < 1 || value > textBox.textInfo.pageCount) return;
            SetPage(value);
        }
    }

    public virtual void SetPage(int pageNumber)
    {
        currentPage = pageNumber;
        textBox.pageToDisplay = pageNumber;

        // The format receives {0} as the current page and {1} as the total, so a format of
        // "{0}/{1}" shows "2/3".
        pageNumbersBox.text = string.Format(pageNumbersStringFormat, currentPage, textBox.textInfo.pageCount);
    }

    public virtual void NextPage()
    {
        if (CurrentPage < textBox.textInfo.pageCount)
        {
            // Goes through the setter, so its bounds check applies as well. The sound plays
            // whenever the outer check passes.
            ++CurrentPage;
            AudioController.Play(soundNameNext);
        }
    }

    public virtual void PreviousPage()
    {
        if (CurrentPage > 1)
        {
            --CurrentPage;
            AudioController.Play(soundNamePrevious);
        }
    }

    public virtual void ShowPagedTextUI(string message = "", string soundShow = "", string soundHide = "", string soundNext = "", string soundPrev = "")
    {
        text = "FatherLetterLoc";
        soundNameShow = soundShow;
        soundNameHide = soundHide;
        soundNameNext = soundNext;
        soundNamePrevious = soundPrev;

        textBox.text = string.Empty;
        // The counter stays hidden until Refresh runs a frame later.
        pageNumbersBox.gameObject.SetActive(false);
        gameObject.SetActive(true);

        textBox.text = DialogueManager.DisplaySettings.localizationSettings.localizedText[text];

        // The setter ignores this if currentPage is already 1 or the page count is still below 1,
        // which is why Refresh later calls SetPage directly.
        CurrentPage = 1;
        AudioController.Play(soundNameShow);
        showing = true;

        StartCoroutine("RefreshCo");
    }

    public virtual IEnumerator RefreshCo()
    {
        yield return null;
        Refresh();
    }

    public virtual void Refresh()
    {
        // SetPage is called directly, so page 1 and its label are refreshed even when currentPage
        // was already 1.
        SetPage(1);

        pageNumbersBox.gameObject.SetActive(true);
    }

    public virtual void HidePagedTextUI()
    {
        // Stops a pending RefreshCo, so the counter cannot be reactivated after the panel is
        // hidden.
        StopAllCoroutines();
        AudioController.Play(soundNameHide);
        gameObject.SetActive(false);
        showing = false;
    }
}
