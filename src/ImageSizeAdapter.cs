/*
 * Keeps a RectTransform sized to its Image sprite's aspect ratio. When the rect's dimensions
 * change, it derives the height from the width (m_FillWidth) or the width from the height, using
 * the sprite's texture rect, and writes the result into sizeDelta.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]

public class ImageSizeAdapter : UIBehaviour
{
	public bool m_FillWidth;
    protected override void OnRectTransformDimensionsChange()
    {
        // make sure it's in gameobject element
        if (!gameObject.activeSelf)
            return;
        Rect _rect = (transform as RectTransform).rect;
        Vector2 _size = (transform as RectTransform).sizeDelta;
        Image _image = GetComponent<Image>();
        if (_image == null || _image.overrideSprite == null)
            return;
        Rect _tex = _image.overrideSprite.textureRect;
        if (m_FillWidth) {
            // Guards against dividing by a zero texture width.
            if (_tex.width <= 0)
                return;
            else {
                // For example, a 200-wide rect with a 100x50 texture gives round(200*50/100) =
                // 100.
                float _height = Mathf.Round(_rect.width * _tex.height / _tex.width);
                // Setting sizeDelta raises this callback again, and this equality check lets that
                // repeat call end without another write.
                if (_size.y != _height) {
                    _size.y = _height;
                    (transform as RectTransform).sizeDelta = _size;
                }
            }
        }
        else {
            if (_tex.height <= 0)
                return;
            else {
                float _width = Mathf.Round(_rect.height * _tex.width / _tex.height);
                if (_size.x != _width) {
                    _size.x = _width;
                    (transform as RectTransform).sizeDelta = _size;
                }
            }

        }
    }
}
