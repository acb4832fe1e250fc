/*
 * Lets listeners learn when a Unity component derived from MonoInternal.Component is reset, and
 * gives those components overridable versions of Unity's message methods. Unity calls Reset on the
 * component, Reset schedules OnReset by name with no delay, and OnReset raises the static Added
 * event through OnAdded with the component as sender. Added is shared by every such component, so
 * one subscription hears them all. Each message method is virtual and empty, so a subclass
 * overrides only the ones it needs.
 */
using System;
using UnityEngine;

namespace Awesomium.Unity
{
    /// <summary>
    /// Provides components and utilities that integrate Awesomium with
    /// Unity.
    /// </summary>
    public static class MonoInternal
    {
        /// <summary>
        /// Static, so handlers stay attached across all components until they are removed. With no
        /// handlers attached, raising it does nothing.
        /// </summary>
        public static event EventHandler Added;

        /// <summary>
        /// Public, so code outside Component can raise Added too, with any sender.
        /// </summary>
        public static void OnAdded(object sender, EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot leave a null delegate to be invoked.
            var added = Added;
            if (added != null) added(sender, e);
        }

        /// <summary>
        /// Acts as the base-class for all Awesomium MonoBehaviors.
        /// </summary>
        public abstract class Component : MonoBehaviour
        {
            /// <summary>
            /// Reached only through the string name passed to Invoke in Reset. Renaming this method
            /// breaks that call, and Added is then never raised. NoInlining keeps the JIT from
            /// folding the method into a caller.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void OnReset()
            {
                // The sender is the component itself, so handlers can cast it to reach the
                // component that was added.
                MonoInternal.OnAdded(this, EventArgs.Empty);
            }

            #region MonoBehaviour-Virtual Methods

            /// <summary>
            /// Unity finds message methods by name on the component's type, so declaring them here
            /// gives every subclass each of them. A subclass adds behaviour by overriding; the base
            /// bodies are empty, so calling base is needed only for Reset. Update runs once per
            /// frame.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void Update() { }

            /// <summary>
            /// Runs each frame after every Update has run.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void LateUpdate() { }

            /// <summary>
            /// Runs on the fixed physics timestep, so it may run zero or several times in one
            /// frame.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void FixedUpdate() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void Awake() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void Start() { }

            /// <summary>
            /// Unity calls Reset when the component is first added or is reset from the inspector.
            /// Invoke with a delay of 0 defers OnReset rather than calling it inside Reset. An
            /// override that skips base.Reset() stops Added from being raised for that component.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void Reset() { Invoke("OnReset", 0.0F); }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnMouseEnter() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnMouseOver() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnMouseExit() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnMouseDown() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnMouseUp() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnMouseUpAsButton() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnMouseDrag() { }

            /// <summary>
            /// The other argument is the collider that entered this trigger. OnTriggerExit and
            /// OnTriggerStay take the same kind of argument.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnTriggerEnter(Collider other) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnTriggerExit(Collider other) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnTriggerStay(Collider other) { }

            /// <summary>
            /// The collision argument carries the contact points and relative velocity of the hit.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnCollisionEnter(Collision collision) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnCollisionExit(Collision collision) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnCollisionStay(Collision collision) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnControllerColliderHit(ControllerColliderHit hit) { }

            /// <summary>
            /// breakForce is the force that broke the joint attached to this object.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnJointBreak(float breakForce) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnParticleCollision(GameObject other) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnBecameVisible() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnBecameInvisible() { }

            /// <summary>
            /// level is the build index of the scene that was just loaded.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnLevelWasLoaded(int level) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnEnable() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnDisable() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnDestroy() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnPreCull() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnPreRender() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnPostRender() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnRenderObject() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnWillRenderObject() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnGUI() { }

            /// <summary>
            /// Unity passes the camera's rendered image in source; an override writes its result
            /// into destination.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnRenderImage(RenderTexture source, RenderTexture destination) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnDrawGizmosSelected() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnDrawGizmos() { }

            /// <summary>
            /// pause is true when the application is paused and false when it resumes. The focus
            /// argument of OnApplicationFocus follows the same rule.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnApplicationPause(bool pause) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnApplicationFocus(bool focus) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnApplicationQuit() { }

            /// <summary>
            /// This and the following network messages use Unity's legacy networking types,
            /// NetworkPlayer, NetworkMessageInfo and BitStream.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnPlayerConnected(NetworkPlayer player) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnServerInitialized() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnConnectedToServer() { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnPlayerDisconnected(NetworkPlayer player) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnDisconnectedFromServer(NetworkDisconnection info) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnFailedToConnect(NetworkConnectionError error) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnFailedToConnectToMasterServer(NetworkConnectionError info) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnMasterServerEvent(MasterServerEvent msEvent) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnNetworkInstantiate(NetworkMessageInfo info) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) { }

            /// <summary>
            /// Unity calls this on the audio thread, not the main thread, so an override must avoid
            /// most Unity APIs. The data array holds interleaved samples: with 2 channels and 1024
            /// floats, it holds 512 frames, and each frame has a left sample then a right sample.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnAudioFilterRead(float[] data, int channels) { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnAnimatorMove() { }

            /// <summary>
            /// layerIndex is the index of the animator layer whose IK pass is running.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected virtual void OnAnimatorIK(int layerIndex) { }

            #endregion

            /// <summary>
            /// Protected, so only subclasses can construct a Component. Unity creates these objects
            /// itself when a component is added.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected Component()
            {
            }
        }
    }
}
