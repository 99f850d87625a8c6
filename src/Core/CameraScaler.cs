/*
 * Sets an orthographic camera's size so the whole design area stays visible, widening the view on
 * screens narrower than the design ratio. It recomputes only when pixel size, design resolution or
 * PPU changed, and it also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraScaler : MonoBehaviour
{
    [SerializeField]
    Camera _camera;

    [SerializeField]
    Vector2Int _designResolution = new Vector2Int(1024, 768);

    [SerializeField]
    int _designPPU = 100;
    
    [ReadOnly]
    [SerializeField]
    float _designRatio;

    /// <summary>
    /// Holds the values seen on the last pass; each frame compares against them to skip work when
    /// nothing changed.
    /// </summary>
    private Vector2Int _prevDesignResolution;
    private Vector2Int _prevResolution;
    private int _prevDesignPPU;

    void Update()
    {
        if (_prevResolution.x != _camera.pixelWidth
            || _prevResolution.y != _camera.pixelHeight
            || _prevDesignResolution != _designResolution
            || _prevDesignPPU != _designPPU
           )
        {
            UpdateScale();

            _prevResolution = new Vector2Int(_camera.pixelWidth, _camera.pixelHeight);
            _prevDesignResolution = _designResolution;
            _prevDesignPPU = _designPPU;
        }
    }

    void UpdateScale()
    {
        _designRatio = (float)_designResolution.x / (float)_designResolution.y;
        var curRatio = (float)_camera.pixelWidth / (float)_camera.pixelHeight;

        float coof;
        // For example, a 1024x768 design gives a ratio of 1.333, and a 750x1334 screen has a ratio
        // of 0.562, so coof is about 2.37 and the view grows tall enough to keep the full design
        // width.
        if (curRatio < _designRatio)
        {
            coof = _designRatio / curRatio;
        }
        else
        {
            coof = 1f;
        }

        // Half the design height in world units; 768 px at 100 PPU gives 3.84.
        float designHalfHeight = ((float)_designResolution.y / 2f) / _designPPU;
        _camera.orthographicSize = designHalfHeight * coof;
			
        Debug.LogFormat("Set Camera Size {0}x{1} Ratio:{2}, Scale: {3}", _camera.pixelWidth, _camera.pixelHeight, curRatio, coof);
    }

    Vector2 CalcAspectRatio(float aspect)
    {
        for(int denominator = 1; denominator < 20; denominator++)
        {	
            var numerator = (int)((aspect * denominator) + 0.5);
            if(System.Math.Abs(aspect - ((double)numerator / (double)denominator)) < 0.01)
            {
                return new Vector2(numerator,denominator);
            }
        }
        return Vector2.zero;
    }
}
