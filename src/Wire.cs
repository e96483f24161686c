/*
 * Builds and animates one wire shot from the current platform toward the next. SetupWire prepares
 * the materials and the tip sprite and grows a short beak; StartDrawingLine then extends the
 * smoothed path a few points per frame. While the path grows, an EdgeCollider2D follows it and a
 * raycast from its start checks for horizontal lines. When the collider touches a platform,
 * OnTriggerEnter2D asks OnIntersected whether the wire counts, then either thickens the wire for
 * good or retracts it and regrows the beak. A shadow line and a shadow tip copy the wire, offset
 * down and to the left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Managers;
using Assets.Scripts.PlayerScripts;
using Assets.Scripts.Tools;

using UnityEngine;

namespace Assets.Scripts
{
    public class Wire : MonoBehaviour {
        public event Action OnSuccess;
        public event Action OnFailure;
        public event Action OnBeakCreated;
        public event Func<bool> OnIntersected;
        
        /// <summary>
        /// Besides being the smoothing spacing, the same 0.1 serves as the shadow tip's offset and
        /// as the beak's end-width factor.
        /// </summary>
        private const float LineSegmentSize = 0.1f;
        
        private MaterialManager materialManager;
        
        private LineRenderer lr;
        private EdgeCollider2D edgeCollider;
        private Rigidbody2D body2D;
        private LineRenderer shadowLR;
        private Transform tipCircle;
        
        private Vector2 shadowOffset = new Vector2(0.1f, 0.1f);
        
        private Vector3[] lrPoints;
        private Vector3[] lrSmoothedPoints;
        
        private float startWidth;
        private float endWidth;
        
        private Platform startPlatform;
        private Platform endPlatform;
        
        /// <summary>
        /// Set when the drawing raycast crosses a line tagged LevelEndLine; a later successful
        /// landing then levels up.
        /// </summary>
        private bool hitLine;
        
        private void Awake()
        {
            gameObject.tag = "Wire";
            lr = gameObject.AddComponent<LineRenderer>();
            lr.positionCount = 0;
            lr.sortingLayerName = "Wire";
            
            GameObject shadowLRGO = new GameObject();
            // Parented without keeping world position, so the shadow object starts exactly at the
            // wire's position.
            shadowLRGO.transform.SetParent(transform, false);
            shadowLR = shadowLRGO.AddComponent<LineRenderer>();
            shadowLR.positionCount = 0;
            shadowLR.sortingLayerName = "Shadow";
            // Folding that position into the offset makes later expressions of the form point -
            // shadowOffset - position reduce to point - (0.1, 0.1). For a wire at (3, 0), the
            // offset becomes (-2.9, 0.1), and the point (5, 1) gets the shadow (4.9, 0.9).
            shadowOffset -= (Vector2)shadowLRGO.transform.position;

            GameObject tipGO = new GameObject("Tip");
            tipCircle = tipGO.transform;

            body2D = gameObject.AddComponent<Rigidbody2D>();
            body2D.gravityScale = 0;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag != "Platform")
                return;
            
            // OnIntersected is cleared after a failure, so later platform contacts from the same
            // wire are ignored.
            if (OnIntersected == null)
                return;
            
            // Stops the drawing coroutine, so the wire stops extending once it touches a platform.
            StopAllCoroutines();
            TimeManager.StopSlowMotion();

            // When there are several subscribers, only the last one's return value decides
            // success.
            if (OnIntersected.Invoke())
            {
                ProgressManager.IncrementWires();
                lr.sharedMaterial = materialManager.playerMat;
                StartCoroutine(GrowInWidth(startWidth, endWidth, 0.5f));
                
                if (OnSuccess != null)
                    OnSuccess();

                if (SfxManager.IsVibrationEnabled && TapticPlugin.TapticManager.IsSupport())
                {
                    // Haptic strength follows the combo: heavy above 4, medium at 3 or 4,
                    // otherwise light.
                    if(ComboManager.instance.ComboMultiplier > 4)
                        TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Heavy);
                    else if (ComboManager.instance.ComboMultiplier > 2)
                        TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
                    else
                        TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);
                }
                
                SfxManager.instance.PlaySingle("Success");

                if (hitLine)
                    DifficultyManager.instance.LevelUp();
            }
            else
            {
                // Retraction resets the combo and, unless the game has ended, grows a new beak
                // toward the same pair of platforms.
                StartCoroutine(RetractLine(0.6f, 0.2f, 0.4f));

                if (OnFailure != null)
                    OnFailure();

                SfxManager.instance.PlaySingle("Fail");

                OnSuccess = null;
                OnFailure = null;
                OnIntersected = null;
            }
        }

        /// <summary>
        /// Must run before StartDrawingLine, because CreateBeak and LineDraw read the tip's
        /// SpriteRenderer, which is added here.
        /// </summary>
        public void SetupWire(MaterialManager materialManager, Platform currentPlatform, Platform nextPlatform, Sprite sprite)
        {
            startWidth = currentPlatform.Width;
            startPlatform = currentPlatform;
            endPlatform = nextPlatform;

            this.materialManager = materialManager;
            lr.sharedMaterial = materialManager.wireMat;
            shadowLR.material = materialManager.shadowMat;

            SpriteRenderer spriteRenderer = tipCircle.gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            spriteRenderer.sortingLayerName = "Wire";
            spriteRenderer.sortingOrder = -1;

            GameObject shadowGO = new GameObject("Shadow");
            shadowGO.transform.SetParent(tipCircle, false);
            // Moves the shadow tip 0.1 down and to the left, the same offset the shadow line gets.
            shadowGO.transform.position -= new Vector3(LineSegmentSize, LineSegmentSize, 0);
            SpriteRenderer shadowRenderer = shadowGO.AddComponent<SpriteRenderer>();
            shadowRenderer.sprite = spriteRenderer.sprite;
            shadowGO.transform.localScale = Vector3.one;
            shadowRenderer.material = materialManager.shadowMat;
            shadowRenderer.sortingLayerName = "Shadow";

            StartCoroutine(CreateBeak(startPlatform, endPlatform));
        }
        
        public void StartDrawingLine(Vector3[] lrPositions, float endWidth)
        {
            lrPoints = lrPositions;
            // LineDraw reads only the smoothed copy; the widths 0.6, 0.2 and 0.4 set the drawn
            // line's start, end and middle.
            lrSmoothedPoints = LineSmoother.SmoothLine(lrPositions, LineSegmentSize);
            this.endWidth = endWidth;
            StartCoroutine(LineDraw(0.6f, 0.2f, 0.4f));
        }

        private IEnumerator CreateBeak(Platform currentPlatform, Platform nextPlatform)
        {
            var curPos = currentPlatform.transform.position;
            var nextPos = nextPlatform.transform.position;
            var direction = nextPos - curPos;
            direction.Normalize();

            List<Vector3> points = new List<Vector3>();
            List<Vector3> shadowPoints = new List<Vector3>();

            int increment = 3;
            
            // The beak tapers from 40% to 10% of the platform width, and the tip is scaled so its
            // sprite width equals the end width. For example, a width of 2 gives 0.8 to 0.2 and,
            // for a 1-unit sprite, a tip scale of 0.2.
            AnimationCurve curveWidth = AnimationCurve.Linear(0, startWidth * 0.4f, 1, startWidth * LineSegmentSize);
            lr.widthCurve = curveWidth;
            shadowLR.widthCurve = curveWidth;
            float scale = curveWidth.Evaluate(1) / tipCircle.GetComponent<SpriteRenderer>().size.x;
            tipCircle.localScale = new Vector3(scale, scale, 1);
            
            for (int i = 0; i < increment; i++)
            {
                // Points lie along the direction to the next platform at 0, 1.4 and 2 units (i *
                // 0.7 clamped to 1, times 2), with one point added per frame.
                Vector3 point = transform.position + direction * Mathf.Clamp(i * 0.7f, 0 , 1) * 2;
                points.Add(point);
                shadowPoints.Add(point - (Vector3)shadowOffset - transform.position);
                tipCircle.position = point;
                lr.positionCount = i + 1;
                lr.SetPosition(i, points[i]);
                shadowLR.positionCount = i + 1;
                shadowLR.SetPosition(i, shadowPoints[i]);
                yield return null;
            }

            if (OnBeakCreated != null)
                OnBeakCreated();
        }
        
        private IEnumerator LineDraw(float startWidth, float endwidth, float midWidth)
        {
            List<Vector2> edgePoints = new List<Vector2>();
            List<Vector2> shadowPoints = new List<Vector2>();
            
            AnimationCurve curve = new AnimationCurve();
            
            for (int i = 0; i < lrSmoothedPoints.Length; i++)
            {
                // t spreads the keys evenly from 0 to 1, one key per smoothed point.
                var t = i / ((float) lrSmoothedPoints.Length - 1);
                // a, b and c form a quadratic through the three widths: t = 0 gives startWidth, t
                // = 0.5 gives midWidth and t = 1 gives endwidth. With 0.6, 0.2 and 0.4, a is 0 and
                // the width falls linearly from 0.6 to 0.2.
                var a = (startWidth + endwidth - midWidth - midWidth) * 2;
                var b = (startWidth - midWidth) * 3 + endwidth - midWidth;
                var c = startWidth;
                var widthValue = a * t * t - b * t + c;
                curve.AddKey(t, widthValue);
            }
            
            lr.widthCurve = curve;
            shadowLR.widthCurve = curve;
            float scale = curve.Evaluate(1) / tipCircle.GetComponent<SpriteRenderer>().size.x;
            tipCircle.localScale = new Vector3(scale, scale, 1);
            
            edgeCollider = gameObject.AddComponent<EdgeCollider2D>();
            // The collider stays disabled until it has at least two points, the minimum an edge
            // collider needs.
            edgeCollider.enabled = false;
            var cachedLrPosCount = lr.positionCount;
            var cachedLrLastPos = lr.GetPosition(lr.positionCount - 1);
            // The first pass runs within one frame. It copies the smoothed points that lie no
            // farther from the start than the beak's last point, replacing the beak, so drawing
            // resumes where the beak ended.
            for (int i = 0; i < lrSmoothedPoints.Length && Vector3.Distance(lrSmoothedPoints[0], lrSmoothedPoints[i]) <=
                            Vector3.Distance(lrSmoothedPoints[0], cachedLrLastPos); i++)
            {
                var point = (Vector2) (lrSmoothedPoints[i] - transform.position);
                edgePoints.Add(point);
                shadowPoints.Add(point - shadowOffset);

                if (edgePoints.Count > 1)
                {
                    edgeCollider.points = edgePoints.ToArray();
                    edgeCollider.enabled = true;
                }
                
                // The count never drops below the beak's position count, so beak points that were
                // not replaced stay on screen.
                lr.positionCount = i + 1 > cachedLrPosCount ? i + 1 : cachedLrPosCount;
                lr.SetPosition(i, lrSmoothedPoints[i]);
                shadowLR.positionCount = i + 1 > cachedLrPosCount ? i + 1 : cachedLrPosCount;
                shadowLR.SetPosition(i, shadowPoints[i]);
            }

            cachedLrPosCount = lr.positionCount;
            var wait = new WaitForSeconds(Time.deltaTime * 2);
            int increment = 8;
            // The second pass adds one point per frame, stepping over 8 smoothed points at a time,
            // or 1 during slow motion. The step is read again on each iteration, and the loop
            // stops before the last smoothed point.
            for (int i = cachedLrPosCount; i < lrSmoothedPoints.Length - 1; i += increment)
            {
                increment = TimeManager.isSlowMotionOn ? 1 : 8;
                var point = (Vector2) (lrSmoothedPoints[i] - transform.position);
                tipCircle.position = transform.position + (Vector3)point;
                edgePoints.Add(point);
                shadowPoints.Add(point - shadowOffset);

                if (edgePoints.Count > 1)
                {
                    edgeCollider.points = edgePoints.ToArray();
                    edgeCollider.enabled = true;
                }
                
                lr.positionCount++;
                lr.SetPosition(lr.positionCount - 1, lrSmoothedPoints[i]);
                shadowLR.positionCount++;
                shadowLR.SetPosition(shadowLR.positionCount - 1, shadowPoints[shadowLR.positionCount - 1]);
                
                Vector2 origin = lrSmoothedPoints[0];
                Vector2 end = lrSmoothedPoints[i];
                Vector2 direction = end - origin;
                var distance = Vector2.Distance(origin, end);
                // The ray runs from the wire's start to the current point, so any horizontal line
                // crossed so far is detected. The mask 2^layer selects only the Horizontal Line
                // layer.
                RaycastHit2D hit = Physics2D.Raycast(origin, direction, distance,
                    (int) Mathf.Pow(2, LayerMask.NameToLayer("Horizontal Line")));

                if (hit.collider != null)
                {
                    var line = hit.collider.GetComponent<HorizontalLine>();
                    if (line != null)
                    {
                        line.Trigger(hit.point);
                        if (line.tag == "LevelEndLine")
                        {
                            hitLine = true;
                            DifficultyManager.instance.LevelEnd();
                        }
                    }
                }

                yield return null;
            }
        }

        private IEnumerator RetractLine(float startWidth, float endwidth, float midWidth)
        {
            ComboManager.instance.ResetCombo();
            
            Vector3[] lrPoints = new Vector3[lr.positionCount];
            lr.GetPositions(lrPoints);
            
            List<Vector3> shadowPoints = new List<Vector3>();
            Vector3 position = transform.position;
            foreach (var point in lrPoints)
            {
                shadowPoints.Add(point - position - (Vector3)shadowOffset);
            }
            
            int decrement = 3;
            // Removes three points per frame from the end and stops while more than three remain:
            // 20 points shrink to 17, 14, 11, 8 and then 5.
            for (int i = lrPoints.Length - decrement; i >= decrement; i -= decrement)
            {
                // The shadow list is trimmed by the same three points, so both renderers keep
                // equal counts.
                shadowPoints.RemoveRange(shadowPoints.Count - decrement, decrement);
                
                Vector3[] newLRPoints = new Vector3[i];

                for (int j = 0; j < newLRPoints.Length; j++)
                {
                    newLRPoints[j] = lrPoints[j];
                }

                tipCircle.position = newLRPoints[newLRPoints.Length - 1];
                lr.positionCount = newLRPoints.Length;
                lr.SetPositions(newLRPoints);
                shadowLR.positionCount = shadowPoints.Count;
                shadowLR.SetPositions(shadowPoints.ToArray());
                yield return null;
            }

            if(GameState.Mode == GameState.GameMode.End)
                yield break;
            
            yield return StartCoroutine(CreateBeak(startPlatform, endPlatform));
        }
        
        private IEnumerator GrowInWidth(float startWidth, float endwidth, float midWidth)
        {
            Destroy(body2D);
            
            Vector3 position = transform.position;
            
            List<Vector3> shadowPoints = new List<Vector3>();
            foreach (var point in lrSmoothedPoints)
            {
                shadowPoints.Add(point - position - (Vector3)shadowOffset);
            }
            
            // Lays down every smoothed point, filling in the ones the drawing loop stepped over.
            lr.positionCount = lrSmoothedPoints.Length;
            lr.SetPositions(lrSmoothedPoints);
            shadowLR.positionCount = shadowPoints.Count;
            shadowLR.SetPositions(shadowPoints.ToArray());
            
            var curve = new AnimationCurve(lr.widthCurve.keys);
            float time = 1;
            // Runs for about one second. Each frame, every key moves a fraction i toward the
            // quadratic target, and because the result is stored back into curve, the approach
            // compounds until i nears 1.
            for (var i = 0f; i < time; i += Time.deltaTime)
            {
                var newCurve = new AnimationCurve();
                for (int j = 0; j < curve.keys.Length; j++)
                {
                    var t = curve.keys[j].time;
                    // The same quadratic as in LineDraw, here passing through the platform width,
                    // 0.5 and the stored endWidth.
                    var a = (startWidth + endwidth - midWidth - midWidth) * 2;
                    var b = (startWidth - midWidth) * 3 + endwidth - midWidth;
                    var c = startWidth;
                    var value = a * t * t - b * t + c;
                    value = Mathf.Lerp(curve.keys[j].value, value, i);
                    newCurve.AddKey(t, value);
                }

                curve.keys = newCurve.keys;
                lr.widthCurve = curve;
                shadowLR.widthCurve = curve;
                yield return null;
            }
            
            // The tip is removed only on success; a failed wire keeps it for the next beak.
            Destroy(tipCircle.gameObject);
        }
    }
}
