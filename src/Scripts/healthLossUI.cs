/*
 * Lowers the Image's alpha by one per second, so a fully opaque image fades out in about one
 * second.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(Image))]
public class healthLossUI : MonoBehaviour
{
	Image img;
    // Update is called once per frame
    void Update()
    {
		img = GetComponent<Image>();
		if (img.color.a > 0)
		{
			img.color = new Color(img.color.r, img.color.g, img.color.b, img.color.a - (1 * Time.deltaTime));
		}
    }
}
