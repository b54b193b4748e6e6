/*
 * Coordinates the hints a page shows. A page registers a global touch handler through OnAppearing,
 * and ShowHint adds hints only while that registration has succeeded. ShowHint skips hints that
 * are already visible or marked used in HintsTracking, then adds anchored hints to the page and
 * the rest to a shared centred container. A touch that misses every hint closes them all without
 * marking them used, while CloseHint does mark the hint used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin {
    public class HintsMixin {
        /// <summary>
        /// Holds the hints currently on screen or still waiting out the delay in ShowHint.
        /// </summary>
        private readonly List<HintView> _shown;
        private bool _enabled;
        private Xamarin.Forms.StackLayout _container;

        public HintsMixin() {
            _shown = new List<HintView>();
        }

        /// <summary>
        /// Any exception while resolving the native service or registering the handler leaves hints
        /// disabled.
        /// </summary>
        public void OnAppearing(IGlobalTouchHandler handler) {
            try {
                SelmerelContainer.Current.Resolve<INativeService>().SetGlobalTouchHandler(handler);
                _enabled = true;
            }
            catch (Exception) {
                _enabled = false;
            }
        }

        public void OnDisappearing() {
            try {
                SelmerelContainer.Current.Resolve<INativeService>().SetGlobalTouchHandler(null);
            }
            catch (Exception) {
            }
            finally {
                _enabled = false;
            }
        }

        public void RaiseHints() {
            foreach (var hintView in _shown) {
                (hintView.Parent as Layout)?.RaiseChild(hintView);
            }
        }

        public void GlobalTouchHandler(ContentPage page, double x, double y) {
            if (!_shown.Any()) {
                return;
            }
            View view = ViewSearchHelper.FindViewUnderPoint<HintView>(page, new Point(x, y));
            if (view!=null) {
                return;//ignore touches on hint views
            }
            foreach (var hintView in _shown) {
                hintView.Close();
            }
            _shown.Clear();
        }

        public void CloseHint(HintView view) {
            HintsTracking.SetHintUsed(view.Hint);
            view.Close();
            _shown.Remove(view);
        }

        //anchor could be id of element or instance
        public async void ShowHint(Hint hint, ContentPage page, object anchor = null) {
            if (!_enabled) {
                return;
            }
            bool alreadyShown = _shown.Any(v => v.Hint == hint);
            if (alreadyShown) {
                return;
            }
            if (HintsTracking.IsHintUsed(hint)) {
                return;
            }
            // The container is created once per mixin and added to the first page passed in.
            if (_container == null) {
                _container = new Xamarin.Forms.StackLayout{
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                page.AddView(_container);
            }
            HintView view = new HintView(this, hint, anchor);
            // The view is added to _shown before the 300 ms delay, so a second call for the same
            // hint during the delay returns early.
            _shown.Add(view);
            await System.Threading.Tasks.Task.Delay(300);
            if (anchor == null) {
                _container.Children.Add(view);
            }
            else
            {
                page.AddView(view);
            }
        }
    }
}
