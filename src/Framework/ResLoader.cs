/*
 * Base class for fetching one Resource. It holds a reference on the resource for its whole
 * lifetime. Subclasses implement OnStart, OnCancel and GetProgress, and finish by calling one
 * OnSuccess overload or OnFail. Each completion writes the result into the resource, which
 * notifies the resource's listeners; then isLoading is cleared and completeEvent is raised with
 * this loader.
 */
using System;

namespace Framework
{
    public class ResLoader : IDisposable
    {
        public Resource resource { get; private set; }
        public bool isLoading { get; private set; }

        public event Action<ResLoader> completeEvent;

        public ResLoader(Resource resource)
        {
            this.resource = resource;
            // Retained here and released in Dispose, so the resource stays in use while the loader
            // exists.
            this.resource.Retain();
            this.isLoading = false;
        }

        public virtual void Dispose()
        {
            this.resource.Release();
            // Once the resource is null, later OnSuccess or OnFail calls do nothing.
            this.resource = null;
        }

        public void Start()
        {
            this.isLoading = true;
            this.OnStart();
        }

        /// <summary>
        /// Only clears isLoading and calls OnCancel; no completeEvent is raised, so the caller must
        /// do any cleanup itself.
        /// </summary>
        public void Cancel()
        {
            this.isLoading = false;
            this.OnCancel();
        }

        public virtual void GetProgress(out int current, out int total)
        {
            // All three base implementations throw, so every subclass has to override GetProgress,
            // OnStart and OnCancel.
            throw new Exception("To implete this method");
        }

        protected virtual void OnStart()
        {
            throw new Exception("To implete this method");
        }

        protected virtual void OnCancel()
        {
            throw new Exception("To implete this method");
        }

        protected void OnSuccess(UnityEngine.Object asset)
        {
            if (this.resource != null)
            {
                // Resource listeners run inside SetAsset, before this loader's completeEvent.
                this.resource.SetAsset(asset);
                this.OnCompleted();
            }
        }

        protected void OnSuccess(byte[] bytes)
        {
            if (this.resource != null)
            {
                this.resource.SetBytes(bytes);
                this.OnCompleted();
            }
        }

        protected void OnSuccess(string text)
        {
            if (this.resource != null)
            {
                this.resource.SetText(text);
                this.OnCompleted();
            }
        }

        protected void OnFail(string error)
        {
            if (this.resource != null)
            {
                this.resource.SetError(error);
                this.OnCompleted();
            }
        }

        private void OnCompleted()
        {
            isLoading = false;
            if (this.completeEvent != null)
            {
                this.completeEvent(this);
            }
        }
    }
}
