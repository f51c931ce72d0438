/*
 * Runs once when its scene starts. It removes fourteen fixed PlayerPrefs keys, marks
 * ALREADY_CREATED_NEW_ACCOUNT as set, and then loads the GeneratedMenu scene.
 */
using System.Security.AccessControl;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class JJMPInit : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-S01zk");
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-S02zk");
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-S03zk");
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-S04zk");
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-S05zk");
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-S06zk");
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-L01zk");
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-L02zk");
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-L03zk");
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-L04zk");
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-L05zk");
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-O1000zk");
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-O2000zk");
        PlayerPrefs.DeleteKey("ASDFLKJASFD2321-O3000zk");
        // The flag is written after the deletions and before the scene change, so whatever runs in
        // the next scene can already read it.
        PlayerPrefs.SetString("ALREADY_CREATED_NEW_ACCOUNT", "1");
        SceneManager.LoadScene("GeneratedMenu");
    }

    // Update is called once per frame
    void Update()
    {

    }


}
