/*
 * A linked node pairing a focus position with a completion callback. Next chains further nodes,
 * and null ends the chain.
 */
using UnityEngine;
using System;

namespace OrthoIso
{
    public class FocusInfo
    {
        public Vector3 pos;
        public Action onComplete;
        public FocusInfo next;

        public FocusInfo(Vector3 p, Action act, FocusInfo info = null)
        {
            pos = p;
            onComplete = act;
            next = info;
        }
    }
}
