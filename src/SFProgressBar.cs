using UnityEngine;
using UnityEngine.UI;

public class SFProgressBar : MonoBehaviour
{
    public Image Bar;
    public Text ProgressText;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// progress is in tenths of a percent; 0 to 1000 maps to 0% to 100%, so 457 shows "45.7%" and
    /// fills the bar to 0.457.
    /// </summary>
    public void SetProgress(int progress)
    {
        // Between 0 and 1000
        ProgressText.text = (progress / 10f).ToString("n1") + "%";
        Bar.fillAmount = progress / 1000f;
    }
}
