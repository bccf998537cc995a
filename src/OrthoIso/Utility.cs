/*
 * Static helpers for a game that shows one grid of blocks from a front, a left or an isometric
 * view. The world/screen converters map points between world space and the current view's screen
 * space, and the overloads without a view read CameraController.Instance.currView, so a camera
 * controller must exist before they are called. The static constructor fills two neighbour-offset
 * tables once, before any member is first used. The other helpers cover reflection on public
 * fields, snapping joystick input to eight directions, rounding Euler angles, parsing vectors and
 * default values.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.Reflection;
using System.Globalization;
using UnityEngine.UI;

namespace OrthoIso
{
    public static class Utility
    {
        static Utility()
        {
            // Ten screen-space offsets: (0, ±2), (±1, ±1) and (±1, ±3).
            HashSet<Vector2> temp = new HashSet<Vector2>();
            temp.Add(Vector2.up * 2);
            temp.Add(Vector2.up * -2);

            temp.Add(Vector2.up * 3 + Vector2.right);
            temp.Add(Vector2.up * 3 + Vector2.left);

            temp.Add(Vector2.up * 1 + Vector2.right);
            temp.Add(Vector2.up * 1 + Vector2.left);

            temp.Add(Vector2.up * -1 + Vector2.right);
            temp.Add(Vector2.up * -1 + Vector2.left);

            temp.Add(Vector2.up * -3 + Vector2.right);
            temp.Add(Vector2.up * -3 + Vector2.left);

            PotentialNeighbourOffset = temp;

            // Six of those offsets, each mapped to a weight vector whose components sum to 1. For
            // example (0, 2) maps to (1, 0, 0) and (-1, -1) maps to (0, 1, 0). The (±1, ±3)
            // offsets have no entry here.
            Dictionary<Vector2, Vector3> tempDic = new Dictionary<Vector2, Vector3>();
            tempDic.Add(Vector2.up * 2f, new Vector3(1, 0, 0));
            tempDic.Add(Vector2.left + Vector2.up, new Vector3(1f / 2, 1f / 2, 0));
            tempDic.Add(Vector2.left + Vector2.down, new Vector3(0, 1, 0));
            tempDic.Add(Vector2.right + Vector2.up, new Vector3(1f / 2, 0, 1f / 2));
            tempDic.Add(Vector2.right + Vector2.down, new Vector3(0, 0, 1));
            tempDic.Add(Vector2.down * 2f, new Vector3(0, 1f / 2, 1f / 2));

            OffsetValidationDic = tempDic;
        }

        /// <summary>
        /// Unity layer mask with only bit 11 set.
        /// </summary>
        public static int BlockMeshLayer = 1 << 11;

        #region // Validate offsets
        public static HashSet<Vector2> PotentialNeighbourOffset;
        public static Dictionary<Vector2, Vector3> OffsetValidationDic;
        #endregion

        #region Reflection

        /// <summary>
        /// Type.GetField with only a name finds public instance and static fields, not properties
        /// or private fields. A null object or a missing field gives false and a null result.
        /// </summary>
        public static bool TryGetField(object obj, string fieldName, out object res)
        {
            if (obj == null)
            {
                res = null;
                return false;
            }

            var f = obj.GetType().GetField(fieldName);
            if (f == null)
            {
                res = null;
                return false;
            }
            else
            {
                res = f.GetValue(obj);
                return true;
            }
        }

        /// <summary>
        /// Does nothing on a null object or an unknown field name. A value of the wrong type makes
        /// FieldInfo.SetValue throw.
        /// </summary>
        public static void SetField(object obj, string fieldName, object val)
        {
            if (obj == null)
            {
                return;
            }

            var f = obj.GetType().GetField(fieldName);
            if (f == null)
            {
                return;
            }
            f.SetValue(obj, val);
        }

        /// <summary>
        /// Returns null both for a missing field and for a field whose value is null, so callers
        /// cannot tell the two apart. TryGetField can.
        /// </summary>
        public static object GetField(object obj, string fieldName)
        {
            if (obj == null)
            {
                return null;
            }

            var f = obj.GetType().GetField(fieldName);
            if (f == null)
            {
                return null;
            }

            return f.GetValue(obj);
        }

        #endregion

        #region Basic help function

        /// <summary>
        /// Upper-cases the first character and lower-cases the rest, so "hELLO" becomes "Hello".
        /// The input must be non-empty, because input[0] throws on "".
        /// </summary>
        public static string FirstCharToUpper(this string input)
        {
            return input[0].ToString().ToUpper() + input.Substring(1).ToLower();
        }

        #endregion

        #region Convert world <-> screen

        /// <summary>
        /// An unknown view returns zero.
        /// </summary>
        public static Vector3Int WorldToScreen(Vector3Int v, View view)
        {
            switch (view)
            {
                case View.FRONT:
                    return v;
                case View.LEFT:
                    return new Vector3Int(-v.z, v.y, v.x);
                case View.ISO:
                    // Isometric projection. For example, world (1, 0, 0) becomes (1, 1, 1) and
                    // world (0, 1, 0) becomes (0, 2, -1).
                    return new Vector3Int(v.x - v.z, v.x + 2 * v.y + v.z, v.x - v.y + v.z);
            }
            return Vector3Int.zero;
        }

        public static Vector3 WorldToScreen(Vector3 v, View view)
        {
            switch (view)
            {
                case View.FRONT:
                    return v;
                case View.LEFT:
                    return new Vector3(-v.z, v.y, v.x);
                case View.ISO:
                    return new Vector3(v.x - v.z, v.x + 2 * v.y + v.z, v.x - v.y + v.z);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Uses the camera's current view. The same holds for the other parameterless overloads
        /// below.
        /// </summary>
        public static Vector3Int WorldToScreen(Vector3Int v)
        {
            return WorldToScreen(v, CameraController.Instance.currView);
        }

        public static Vector3 WorldToScreen(Vector3 v)
        {
            return WorldToScreen(v, CameraController.Instance.currView);
        }

        /// <summary>
        /// Exact inverse of WorldToScreen. LEFT undoes (x, y, z) -&gt; (-z, y, x).
        /// </summary>
        public static Vector3Int ScreenToWorld(Vector3Int v, View view)
        {
            switch (view)
            {
                case View.FRONT:
                    return v;
                case View.LEFT:
                    return new Vector3Int(v.z, v.y, -v.x);
                case View.ISO:
                    // From the forward formulas, 3sx + sy + 2sz = 6x, sy - sz = 3y and -3sx + sy +
                    // 2sz = 6z. Screen points that come from integer world points therefore divide
                    // exactly: (1, 1, 1) gives back (1, 0, 0). Any other input is truncated toward
                    // zero by integer division.
                    return new Vector3Int(
                        (3 * v.x + v.y + 2 * v.z) / 6,
                        (v.y - v.z) / 3,
                        (-3 * v.x + v.y + 2 * v.z) / 6
                        );
            }
            return Vector3Int.zero;
        }

        public static Vector3 ScreenToWorld(Vector3 v, View view)
        {
            switch (view)
            {
                case View.FRONT:
                    return v;
                case View.LEFT:
                    return new Vector3(v.z, v.y, -v.x);
                case View.ISO:
                    return new Vector3(
                        (3 * v.x + v.y + 2 * v.z) / 6,
                        (v.y - v.z) / 3,
                        (-3 * v.x + v.y + 2 * v.z) / 6
                        );
            }
            return Vector3.zero;
        }

        public static Vector3Int ScreenToWorld(Vector3Int v)
        {
            return ScreenToWorld(v, CameraController.Instance.currView);
        }

        public static Vector3 ScreenToWorld(Vector3 v)
        {
            return ScreenToWorld(v, CameraController.Instance.currView);
        }

        #endregion

        #region Basic Operation

        /// <summary>
        /// Returns vec.x * localX + vec.y * localY, keeping only the x and y of each basis vector;
        /// z is ignored. For example, (2, 1) with bases (1, 0, _) and (0, 1, _) gives (2, 1).
        /// </summary>
        public static Vector2Int MultiplyBasis(Vector2Int vec, Vector3Int localX, Vector3Int localY)
        {
            return new Vector2Int(
                vec.x * localX.x + vec.y * localY.x,
                vec.x * localX.y + vec.y * localY.y
                );
        }

        public static Vector2 MultiplyBasis(Vector2 vec, Vector3Int localX, Vector3Int localY)
        {
            return new Vector2(
                vec.x * localX.x + vec.y * localY.x,
                vec.x * localX.y + vec.y * localY.y
                );
        }

        /// <summary>
        /// The input is first snapped to one of eight directions, then rotated counter-clockwise by
        /// angle degrees. For example, (1, 0) at 90 gives about (0, 1), with float error.
        /// </summary>
        public static Vector2 RotateVec2ByAngle(Vector2 v, float angle)
        {
            v = RoundJoystick(v);
            float radian = Mathf.Deg2Rad * angle;
            float xx = v.x * Mathf.Cos(radian) - v.y * Mathf.Sin(radian);
            float yy = v.x * Mathf.Sin(radian) + v.y * Mathf.Cos(radian);
            return new Vector2(xx, yy);
        }

        /// <summary>
        /// Snaps a direction to the nearest multiple of 45 degrees and keeps its length, so a zero
        /// vector stays zero.
        /// </summary>
        public static Vector2 RoundJoystick(Vector2 vec)
        {
            // Atan2 returns an angle in (-180, 180], which is shifted into [0, 360).
            float angle = Mathf.Rad2Deg * Mathf.Atan2(vec.y, vec.x);
            if (angle < 0f)
            {
                angle += 360f;
            }
            float roundFact = Var.JoystickRoundAngle / 2f;

            // Each diagonal sector spans Var.JoystickRoundAngle degrees, and each axis sector
            // spans 90 minus that. With 30, commonF is 30, so 20 degrees snaps to 0, 40 to 45 and
            // 65 to 90.
            float commonF = (360 / 8) - roundFact;
            if (angle < commonF || angle > 360f - commonF)
            {
                angle = 0;
            }
            else if (angle < 90 - commonF)
            {
                angle = 45;
            }
            else if (angle < 90 + commonF)
            {
                angle = 90;
            }
            else if (angle < 180 - commonF)
            {
                angle = 135;
            }
            else if (angle < 180 + commonF)
            {
                angle = 180;
            }
            else if (angle < 270 - commonF)
            {
                angle = 225;
            }
            else if (angle < 270 + commonF)
            {
                angle = 270;
            }
            else
            {
                angle = 315;
            }

            angle *= Mathf.Deg2Rad;
            return vec.magnitude * new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        }

        /// <summary>
        /// Rounds each Euler component to the nearest multiple of 90. For example, (44, 46, -100)
        /// becomes (0, 90, -90). Mathf.Round sends exact halves such as 45 to the even multiple.
        /// </summary>
        public static Vector3 RoundEuler90(Vector3 vec)
        {
            for (int i = 0; i < 3; i++)
            {
                vec[i] = Mathf.Round(vec[i] / 90) * 90;
            }
            return vec;
        }

        /// <summary>
        /// Parses "(x, y, z)" or "x, y, z" with '.' as the decimal mark in every locale. The outer
        /// parentheses are stripped only when both are present. Spaces after the commas are
        /// accepted by float.Parse. Parts after the third are ignored, and fewer than three throw.
        /// </summary>
        public static Vector3 GetVec3ByString(string sVector)
        {
            if (sVector.StartsWith("(") && sVector.EndsWith(")"))
            {
                sVector = sVector.Substring(1, sVector.Length - 2);
            }

            var sArray = sVector.Split(',');
            return new Vector3(
                float.Parse(sArray[0], CultureInfo.InvariantCulture),
                float.Parse(sArray[1], CultureInfo.InvariantCulture),
                float.Parse(sArray[2], CultureInfo.InvariantCulture)
                );
        }

        /// <summary>
        /// Runtime equivalent of default(T): a boxed zeroed value for structs and null for
        /// reference types.
        /// </summary>
        public static object GetDefault(Type type)
        {
            if (type.IsValueType)
                return Activator.CreateInstance(type);

            return null;
        }

        /// <summary>
        /// Fills the format's {0} placeholder with Var.AnyKeyTouch.
        /// </summary>
        public static string GetAnyKeyStr(string format)
        {
            return string.Format(format, Var.AnyKeyTouch);
        }
        #endregion
    }
}
