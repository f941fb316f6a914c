/*
 * Keeps a background PhotoEditorElement aligned with a rectangle derived from the orthographic
 * camera. In crop mode the image must cover the rectangle; otherwise its longer side must span it.
 * Init stores the element and builds the rectangle, and must run before anything reads
 * _cameraPoints. ToggleCenterMode switches mode and applies a recentered state at once. OnEndDrag
 * corrects scale, then center, for the current transform and returns the result without applying
 * it.
 */
using UnityEngine;
using Zenject;

public class ImageFitterHelper
{
    [Inject]
    private Camera _camera;

    private PhotoEditorElement _bgImage;
    private PhotoEditorElement.ElementState _bgImagePreviousState;
    /// <summary>
    /// Corners in world units around the origin: 0 top-left, 1 top-right, 2 bottom-right, 3
    /// bottom-left. Width is therefore [1].x - [0].x and height is [1].y - [2].y.
    /// </summary>
    private Vector2[] _cameraPoints;
    /// <summary>
    /// True is crop mode, where the image must cover the rectangle on both axes.
    /// </summary>
    private bool _centerModeIsCrop = true;

    public ImageFitterHelper()
    {

    }

    public void Init(PhotoEditorElement image, bool isSquareImage)
    {
        _bgImage = image;
        CalculateCameraEdges(isSquareImage);
    }

    public void ToggleCenterMode()
    {
        _centerModeIsCrop = !_centerModeIsCrop;

        PhotoEditorElement.ElementState newState = new PhotoEditorElement.ElementState();
        if (_bgImage != null)
        {
            PhotoEditorElement.ElementState currentState = _bgImage.GetState();
            float cameraWidth = _cameraPoints[1].x - _cameraPoints[0].x;
            float cameraHeight = _cameraPoints[1].y - _cameraPoints[2].y;

            Bounds bounds = _bgImage.GetBounds();
            float imageWidth = bounds.size.x;
            float imageHeight = bounds.size.y;
            float imageRatio = imageWidth / imageHeight;

            // Factors multiply the current scale because bounds are measured at it. A 5x10
            // rectangle and 4x2 bounds at scale 1 give 1.25 in fit mode, taken from the width
            // since the image is landscape, and max(1.25, 5) = 5 in crop mode.
            if (_centerModeIsCrop == false)
            {
                float coef = currentState.Scale;
                if (imageRatio > 1f)
                {
                    coef = (cameraWidth / imageWidth) * currentState.Scale;
                }
                else
                {
                    coef = (cameraHeight / imageHeight) * currentState.Scale;
                }
                // Center and rotation reset, so toggling discards any pan or rotation.
                newState = new PhotoEditorElement.ElementState()
                {
                    Center = Vector2.zero,
                    Rotation = 0.0f,
                    Scale = coef
                };
            }
            else
            {
                float coefX = (cameraWidth / imageWidth) * currentState.Scale;
                float coefY = (cameraHeight / imageHeight) * currentState.Scale;
                newState = new PhotoEditorElement.ElementState()
                {
                    Center = Vector2.zero,
                    Rotation = 0.0f,
                    Scale = Mathf.Max(coefX, coefY)
                };
            }

            _bgImage.SetState(newState, animated: false);
        }
    }

    public void OnBeginDrag()
    {
        if (_bgImage != null)
        {
            // A default ElementState has Scale 0, marking that nothing is saved yet; after that,
            // the state is saved only while all four camera corners lie inside the image.
            if (Mathf.Approximately(_bgImagePreviousState.Scale, 0.0f) || IsImageInCameraView(_bgImage.GetBounds()) )
            {
                SaveLastImageState();
            }
        }
    }

    /// <summary>
    /// With no background image this returns a default state whose Scale is 0.
    /// </summary>
    public PhotoEditorElement.ElementState OnEndDrag()
    {
        if (_bgImage != null)
        {
            PhotoEditorElement.ElementState newState = _bgImage.GetState();
            newState = CalculateLastPossibleState(_bgImage.GetBounds(), newState);
            return newState;
        }
        return new PhotoEditorElement.ElementState();
    }

    private void SaveLastImageState()
    {
        _bgImagePreviousState = _bgImage.GetState();
    }

    private PhotoEditorElement.ElementState CalculateLastPossibleState(Bounds finalBounds, PhotoEditorElement.ElementState finalState)
    {
        // Scale is applied first so the bounds can be measured at the new size, which the center
        // correction needs; finalState is then restored, leaving the element as it was.
        PhotoEditorElement.ElementState correctedState = RecalculateScaleOfStateToFitCamera(finalState, finalBounds);
        _bgImage.SetState(correctedState, animated: false);
        var correctedBounds = _bgImage.GetBounds();

        correctedState = RecalculateCenterOfStateToFitCamera(correctedState, correctedBounds);
        _bgImage.SetState(finalState, animated: false);

        return correctedState;
    }

    private PhotoEditorElement.ElementState RecalculateScaleOfStateToFitCamera(PhotoEditorElement.ElementState state, Bounds bounds)
    {
        float edgeHorizontal = _cameraPoints[1].x - _cameraPoints[0].x;
        float edgeVertical = _cameraPoints[1].y - _cameraPoints[2].y;

        float imageWidth = bounds.size.x;
        float imageHeight = bounds.size.y;
        float imageRatio = imageWidth / imageHeight;

        // Scale only grows: each factor starts at the current scale and rises when that side is
        // shorter than the rectangle, and Max keeps the larger. E.g. in crop mode, a 5x10
        // rectangle and 4x8 bounds at scale 2 give 2.5 on both axes.
        float newScaleX = state.Scale;
        float newScaleY = state.Scale;

        if (_centerModeIsCrop == false)
        {
            // Fit mode compares only the longer side: a landscape image is checked against the
            // rectangle's width, a portrait or square one against its height.
            if (imageRatio > 1.0f)
            {
                if (imageWidth < edgeHorizontal)
                {
                    newScaleX = (edgeHorizontal / imageWidth) * state.Scale;
                    newScaleY = newScaleX;
                }
            }
            else
            {
                if (imageHeight < edgeVertical)
                {
                    newScaleY = (edgeVertical / imageHeight) * state.Scale;
                    newScaleX = newScaleY;
                }
            }
        }
        else
        {
            if (imageWidth < edgeHorizontal)
            {
                newScaleX = (edgeHorizontal / imageWidth) * state.Scale;
            }

            if (imageHeight < edgeVertical)
            {
                newScaleY = (edgeVertical / imageHeight) * state.Scale;
            }
        }

        return new PhotoEditorElement.ElementState()
        {
            Center = state.Center,
            Rotation = state.Rotation,
            Scale = Mathf.Max(newScaleX, newScaleY)
        };
    }

    private PhotoEditorElement.ElementState RecalculateCenterOfStateToFitCamera(PhotoEditorElement.ElementState state, Bounds bounds)
    {
        Vector2 recalculatedCenter = state.Center;

        float imageWidth = bounds.size.x;
        float imageHeight = bounds.size.y;
        float imageRatio = imageWidth / imageHeight;

        if (_centerModeIsCrop == false)
        {
            if (imageRatio > 1.0f)
            {
                // A landscape image in fit mode may leave a band of (width - height) / 2 above and
                // below. With 6x4 bounds, its bottom edge may sit up to 1 unit above the
                // rectangle's bottom before the center moves.
                float imageIndents = (imageWidth - imageHeight) / 2f;
                // move center if indent on left or right bigger than camera indent
                if (bounds.min.x > _cameraPoints[0].x)
                {
                    // Each gap is subtracted from the center: rectangle left at -2.5 and image
                    // left at -1 move center.x by -1.5, so the edges meet.
                    recalculatedCenter.x -= bounds.min.x - _cameraPoints[0].x;
                }

                if (bounds.max.x < _cameraPoints[1].x)
                {
                    // Rectangle right at 2.5 and image right at 2 give center.x -= -0.5, which
                    // moves the image 0.5 to the right.
                    recalculatedCenter.x -= bounds.max.x - _cameraPoints[1].x;
                }

                // move center if indent on bottom or top bigger than camera indent plus image indent
                if (bounds.min.y > _cameraPoints[2].y + imageIndents)
                {
                    recalculatedCenter.y -= bounds.min.y - _cameraPoints[2].y - imageIndents;
                }

                if (bounds.max.y < _cameraPoints[0].y - imageIndents)
                {
                    recalculatedCenter.y -= bounds.max.y - _cameraPoints[0].y + imageIndents;
                }
            }
            else
            {
                // The portrait case turned sideways: a band of (height - width) / 2 may stay at
                // left and right, while top and bottom must reach the rectangle.
                float cameraIndents = (imageHeight - imageWidth) / 2f;
                // move center if indent on left or right bigger than camera indent minus image indent
                if (bounds.min.x > _cameraPoints[0].x + cameraIndents)
                {
                    recalculatedCenter.x -= bounds.min.x - _cameraPoints[0].x - cameraIndents;
                }

                if (bounds.max.x < _cameraPoints[1].x - cameraIndents)
                {
                    recalculatedCenter.x -= bounds.max.x - _cameraPoints[1].x + cameraIndents;
                }

                // move center if indent on bottom or top bigger than camera indent
                if (bounds.min.y > _cameraPoints[2].y)
                {
                    recalculatedCenter.y -= bounds.min.y - _cameraPoints[2].y;
                }

                if (bounds.max.y < _cameraPoints[0].y)
                {
                    recalculatedCenter.y -= bounds.max.y - _cameraPoints[0].y;
                }
            }
        }
        else
        {
            // move center if indent on left or right bigger than camera indent
            if (bounds.min.x > _cameraPoints[0].x)
            {
                recalculatedCenter.x -= bounds.min.x - _cameraPoints[0].x;
            }

            if (bounds.max.x < _cameraPoints[1].x)
            {
                recalculatedCenter.x -= bounds.max.x - _cameraPoints[1].x;
            }

            // move center if indent on bottom or top bigger than camera indent
            if (bounds.min.y > _cameraPoints[2].y)
            {
                recalculatedCenter.y -= bounds.min.y - _cameraPoints[2].y;
            }

            if (bounds.max.y < _cameraPoints[0].y)
            {
                recalculatedCenter.y -= bounds.max.y - _cameraPoints[0].y;
            }
        }

        return new PhotoEditorElement.ElementState()
        {
            Center = recalculatedCenter,
            Rotation = state.Rotation,
            Scale = state.Scale
        };
    }

    private bool IsImageInCameraView(Bounds bounds)
    {
        // True only when all four corners are inside the bounds, so any image narrower or shorter
        // than the rectangle gives false.
        bool isInCamera = true;
        for (int i = 0; i < _cameraPoints.Length; i++)
        {
            isInCamera &= bounds.Contains(_cameraPoints[i]);
        }

        return isInCamera;
    }

    private void CalculateCameraEdges(bool isSquareImage)
    {
        _cameraPoints = new Vector2[4];
        // orthographicSize is half the view height: size 5 and aspect 0.5 give a rectangle 5 wide
        // and 10 high, with corners at (±2.5, ±5).
        float edgeVer = _camera.orthographicSize * 2f;
        float edgeHor = edgeVer * _camera.aspect;

        if (isSquareImage == false)
        {
            _cameraPoints[0] = new Vector2(-edgeHor / 2, edgeVer / 2);
            _cameraPoints[1] = new Vector2(edgeHor / 2, edgeVer / 2);
            _cameraPoints[2] = new Vector2(edgeHor / 2, -edgeVer / 2);
            _cameraPoints[3] = new Vector2(-edgeHor / 2, -edgeVer / 2);
        }
        else
        {
            // Square mode uses half the width for both axes, so the same camera gives corners at
            // (±2.5, ±2.5).
            _cameraPoints[0] = new Vector2(-edgeHor / 2, edgeHor / 2);
            _cameraPoints[1] = new Vector2(edgeHor / 2, edgeHor / 2);
            _cameraPoints[2] = new Vector2(edgeHor / 2, -edgeHor / 2);
            _cameraPoints[3] = new Vector2(-edgeHor / 2, -edgeHor / 2);
        }
    }
}
