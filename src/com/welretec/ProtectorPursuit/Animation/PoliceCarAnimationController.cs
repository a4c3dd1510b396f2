using UnityEngine;

namespace com.welretec.ProtectorPursuit.Animation
{
    // The police car's crash: its body is thrown up and spun (a short impulse), and set back when the car is reused
    public class PoliceCarAnimationController : MonoBehaviourExt
    {
        public Transform body;
        public Vector3 crashImpulse = new Vector3(0.1f, 0.05f, 0.1f);
        public float crashSpin = 12f;

        private Vector3 bodyPosition;
        private Quaternion bodyRotation;

        private Transform target
        {
            get { return body != null ? body : transform; }
        }

        private void Awake()
        {
            bodyPosition = target.localPosition;
            bodyRotation = target.localRotation;
        }

        private void OnEnable()
        {
            TweenerGlobal.instance.removeTweens(this);
            target.localPosition = bodyPosition;
            target.localRotation = bodyRotation;
        }

        public void Play()
        {
            TweenerGlobal.instance.removeTweens(this);
            float side = Random.Range(0, 2) == 0 ? 1f : -1f;
            HelperMethods.AddImpulse(this, target, target.rotation * Vector3.Scale(crashImpulse, new Vector3(side, 1f, 1f)),
                Quaternion.AngleAxis(crashSpin * side, Vector3.forward));
        }
    }
}
