/*
 * Renders the shared FloatingActionButton view as a Material floating action button. When an
 * element is attached, the renderer builds the native button, applies the element's colour and
 * image, hooks the click and installs it as the native control. Later ButtonColor and Image
 * changes are applied to that same control, and every layout pass brings it to the front.
 */
using System;
using Google.Android.Material.FloatingActionButton;
using SuaveControls.FloatingActionButton.Droid.Renderers;
using SuaveControls.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using Android.Content;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(SuaveControls.Views.FloatingActionButton), typeof(FloatingActionButtonRenderer))]


namespace SuaveControls.FloatingActionButton.Droid.Renderers
{
    using Android.Content.Res;

    public class FloatingActionButtonRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<SuaveControls.Views.FloatingActionButton, global::Google.Android.Material.FloatingActionButton.FloatingActionButton>
    {

        public FloatingActionButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SuaveControls.Views.FloatingActionButton> e)
        {
            base.OnElementChanged(e);

            // With no new element nothing is rebuilt, and the existing native button stays.
            if (e.NewElement == null)
                return;

            var fab = new global::Google.Android.Material.FloatingActionButton.FloatingActionButton(this.Context);

            try
            {
                // Failures while setting the tint or the image are swallowed, so the button is
                // still created and shown.
                fab.BackgroundTintList= ColorStateList.ValueOf(Element.ButtonColor.ToAndroid());
            }
            catch (Exception) { }
            try
            {
                string imagepath = Element.Image?.File;
                if (imagepath != null)
                {
                    // Image.File is looked up by name through ResourceManager rather than read as
                    // a file path.
                    fab.SetImageDrawable(ResourceManager.GetDrawable(Context, imagepath));
                }
            }
            catch (Exception) { }
            fab.Click += Fab_Click;

            SetNativeControl(fab);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // Brought to the front after every layout, so the button stays drawn above its sibling
            // views.
            Control.BringToFront();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var fab = Control;

            // Property names are matched as literal strings and must equal the shared view's
            // property names; base handling runs after these updates.
            if (e.PropertyName == "ButtonColor")
            {
                try
                {
                    fab.BackgroundTintList = ColorStateList.ValueOf(Element.ButtonColor.ToAndroid());
                }
                catch (Exception) { }
            }

            if (e.PropertyName == "Image")
            {
                try
                {
                    string imagepath = Element.Image?.File;
                    if (imagepath != null)
                    {
                        fab.SetImageDrawable(ResourceManager.GetDrawable(Context, imagepath));
                    }
                }
                catch (Exception) { }


            }

            base.OnElementPropertyChanged(sender, e);
        }

        /// <summary>
        /// Clicks go through IButtonController.SendClicked, which raises the shared view's click
        /// handling.
        /// </summary>
        private void Fab_Click(object sender, EventArgs e)
        {
            ((IButtonController)Element).SendClicked();
        }
    }
}
