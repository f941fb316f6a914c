/*
 * Shows one EditorImageModel as a sprite on its own GameObject. Init caches or adds components,
 * takes the model's sprites and fades the renderer in. When there are several sprites, it repeats
 * Tick to cycle frames unless paused. The element follows the model's OnChanged to copy its
 * sorting order, and drops that handler when re-initialised or destroyed. GetState and SetState
 * read and write position, z rotation and uniform scale as an ElementState, the form
 * ImageFitterHelper works in.
 */
using DG.Tweening;
using Lean.Touch;
using UnityEngine;
using Zenject;

public class PhotoEditorElement : MonoBehaviour
{
    [Inject]
    private Camera _camera;
    private Sprite[] _sprites;
    private int _currentFrame;

    private SpriteRenderer _renderer;
    private Transform _transform;
    private PolygonCollider2D _collider;
    private EditorImageModel _model;

    private LeanSelectable _leanSelectable;
    private LeanRotate _leanRotate;

    private Sequence _resizeTween;

    private bool _isPaused;
    private float _tickTime;

    /// <summary>
    /// Re-init for the same key is skipped unless forced; a full init moves the OnChanged handler to
    /// the new model.
    /// </summary>
    public void Init(EditorImageModel model, bool forceReset = false)
    {
        // Returning here keeps sprites, frame and pause state; only a new hashCode or forceReset
        // rebuilds.
        if (_model != null && _model.hashCode == model.hashCode && !forceReset)
        {
            return;
        }

        CacheComponents();
        
        _renderer.enabled = false;

        _sprites = model.GetSprites();
        if (_model != null)
        {
            _model.OnChanged -= OnModelChanged;
        }
        _model = model;

        _isPaused = false;

        _model.OnChanged += OnModelChanged;

        SetSprites();
    }

    public void Select()
    {
        CacheComponents();

        _leanSelectable.Select();
    }

    public void Deselect()
    {
        CacheComponents();

        _leanSelectable.Deselect();
    }

    public EditorImageModel GetModel()
    {
        return _model;
    }

    public void OnModelChanged()
    {
        _renderer.sortingOrder = _model.sortingOrder;
    }

    private void SetSprites()
    {
        _renderer.enabled = true;
        _renderer.sprite = _sprites[0];
        _renderer.sortingOrder = _model.sortingOrder;

        _renderer.color = new Color(1f,1f,1f,0f);
        _renderer.DOColor(Color.white, .5f).Play();

        // The collider is fetched or added after the sprite is set, since a PolygonCollider2D
        // added next to a SpriteRenderer builds its outline from that sprite; an existing one
        // keeps its shape.
        if (_collider == null)
        {
            _collider = GetComponent<PolygonCollider2D>();

            if (_collider == null)
            {
                _collider = gameObject.AddComponent<PolygonCollider2D>();
            }
        }

        // Cancelling any earlier Tick repeat stops a now-static element and keeps an animated one
        // from ticking twice.
        CancelInvoke();
        if (_sprites.Length > 1)
        {
            _currentFrame = 0;
            // The 0.04 second default applies only without a sticker; a sticker at 10 frames per
            // second gives 0.1.
            _tickTime = 0.04f;
            if (_model.sticker != null)
            {
                _tickTime = 1f / _model.sticker.FramesPerSecond;
            }
            InvokeRepeating("Tick", _tickTime, _tickTime);
        }
    }

    public void SetFullScreen()
    {
        // size is the smaller view side, and the larger ratio makes the sprite cover a
        // size-by-size square. A 5x10 view and 2x4 bounds at scale 1 give ratios 2.5 and 1.25, so
        // scale 2.5 and a 5x10 sprite at the origin.
        float size = Mathf.Min(_camera.orthographicSize * 2f * _camera.aspect, _camera.orthographicSize * 2f);
        // Rotation is cleared first, so the bounds are those of the unrotated sprite.
        _transform.eulerAngles = Vector3.zero;
        float ratioX = size / _renderer.bounds.size.x * _transform.localScale.x;
        float ratioY = size / _renderer.bounds.size.y * _transform.localScale.y;
        _transform.position = Vector3.zero;
        _transform.localScale = Vector3.one * Mathf.Max(ratioX, ratioY);
    }

    public void SetPosition(Vector2 position)
    {
        _transform.position = position;
    }

    public void SetMovable(bool isMovable)
    {
        if (_collider != null)
        {
            _collider.enabled = isMovable;
        }

        // Turning movement off also drops any selection; turning it on selects nothing.
        if (isMovable == false && _leanSelectable != null)
        {
            _leanSelectable.Deselect();
        }
    }

    public void SetRotateable(bool isRotateable)
    {
        if (_leanRotate == null)
        {
            _leanRotate = GetComponent<LeanRotate>();
        }

        if (_leanRotate != null)
        {
            _leanRotate.enabled = isRotateable;
        }
    }

    public bool IsMovable()
    {
        return _collider.enabled;
    }

    public Bounds GetBounds()
    {
        return _renderer.bounds;
    }

    public void Pause()
    {
        _isPaused = true;
    }

    public void Resume()
    {
        _isPaused = false;
    }

    public void GoToTime(float time)
    {
        // Offsets from the Tick frame without changing it: tick 0.1, time 0.35, frame 2 and 5
        // sprites show (3 + 2) % 5 = 0.
        int currentFrame = (Mathf.FloorToInt(time / _tickTime) + _currentFrame) % _sprites.Length;
        _renderer.sprite = _sprites[currentFrame];
    }

    private void CacheComponents()
    {
        if (_transform == null)
        {
            _transform = gameObject.GetComponent<Transform>();
        }

        if (_renderer == null)
        {
            _renderer = GetComponent<SpriteRenderer>();

            if (_renderer == null)
            {
                _renderer = gameObject.AddComponent<SpriteRenderer>();
            }
        }

        // LeanSelectable is only looked up, never added, so Select and Deselect need one already
        // on the GameObject.
        if (_leanSelectable == null)
        {
            _leanSelectable = GetComponent<LeanSelectable>();
        }
    }


    private void Tick()
    {
        if (_isPaused)
        {
            return;
        }
        _currentFrame++;
        if (_currentFrame >= _sprites.Length)
        {
            _currentFrame = 0;
        }
        _renderer.sprite = _sprites[_currentFrame];
    }

    public ElementState GetState()
    {
        if (_transform == null)
        {
            CacheComponents();
        }

        return new ElementState()
        {
            Center = _transform.position,
            Rotation = _transform.eulerAngles.z,
            Scale = _transform.localScale.x
        };
    }

    public void StopTweening()
    {
        if (_resizeTween != null)
        {
            _resizeTween.Complete();
            _resizeTween = null;
        }
    }

    public void SetState(ElementState state, bool animated = false)
    {
        if (animated)
        {
            // Joined tweens run together, so move, rotate and scale all finish after 0.5 seconds.
            _resizeTween = DOTween.Sequence();
            _resizeTween.Join(_transform.DOMove(state.Center, .5f));
            _resizeTween.Join(_transform.DORotate(new Vector3(0f, 0f, state.Rotation), .5f));
            _resizeTween.Join(_transform.DOScale(Vector3.one * state.Scale, .5f));

            _resizeTween.Play();
        }
        else
        {
            _transform.position = state.Center;
            _transform.eulerAngles = new Vector3(0f, 0f, state.Rotation);
            _transform.localScale = Vector3.one * state.Scale;
        }
    }
    private void OnDestroy()
    {
        if (_model != null)
        {
            // The model can outlive the element, since RemoveSticker returns it; without this, its
            // OnChanged would still call OnModelChanged here.
            _model.OnChanged -= OnModelChanged;
        }
        _renderer = null;
        _transform = null;
        _collider = null;
    }
    public struct ElementState
    {
        public Vector2 Center;
        /// <summary>
        /// Scale is uniform: GetState reads it from localScale.x alone, and a default value of 0 is
        /// what ImageFitterHelper treats as no saved state.
        /// </summary>
        public float Scale;
        public float Rotation;
    }

    public void FadeOut()
    {
        if (_renderer != null)
        {
            _renderer.color = Color.white;
            _renderer.DOColor(new Color(1f, 1f, 1f, 0f), .5f).Play();
        }
    }

    public bool IsFadedOut()
    {
        // The 0.01 alpha threshold is crossed near the end of FadeOut's 0.5 second tween.
        return _renderer.color.a < .01f;
    }
}
