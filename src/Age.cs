using UnityEngine;
using UnityEngine.UI;

public class Age : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetAge(float value)
    {
        // Exactly 18 is shown as "18+", and every other value as its plain number.
        gameObject.GetComponent<Text>().text = value == 18 ? "18+" : value.ToString();
    }
}
