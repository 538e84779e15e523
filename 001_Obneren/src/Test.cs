/*
 * Loads the SampleMenu scene when the assigned button is clicked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Test : MonoBehaviour
{
    public Button button;
    
    void Start()
    {
        this.button.onClick.AddListener(() => {
            SceneManager.LoadScene("SampleMenu");
        });
    }
}
