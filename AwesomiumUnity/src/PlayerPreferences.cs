/*
 * Holds a serializable set of player settings: company and product names, default screen size and
 * mode, and two flags. It also defines string key constants that nothing in this class reads or
 * writes. Each property setter compares the new value with the stored one and returns early when
 * they are equal. That only skips the assignment; no event or other side effect follows a change.
 */
using System;

using UnityEngine;

namespace Awesomium.Unity
{
    /// <summary>
    /// Serializable, together with SerializeField on the private fields, lets Unity save and
    /// restore the backing fields. Unity does not serialize the properties themselves.
    /// </summary>
    [Serializable]
    class PlayerPreferences
    {
        /// <summary>
        /// These keys must be used exactly as written, including their spaces, because a lookup by
        /// key matches the whole string.
        /// </summary>
        public const String ENFORCE_PLAYER_SETTINGS_ONBUILD = "EnforcePlayerSettingsOnBuildKey";
        public const String ENFORCE_PLAYER_SETTINGS_ATRUNTIME = "EnforcePlayerSettingsAtRuntimeKey";
        public const String OSM_INITIALIZED = "OSM Initialized";
        public const String SCREEN_SETUP_FRAME = "NSWindow Frame ScreenSetup";
        public const String RESOLUTION_WIDTH = "Screenmanager Resolution Width";
        public const String RESOLUTION_HEIGHT = "Screenmanager Resolution Height";
        public const String GRAPHICS_QUALITY = "UnityGraphicsQuality";
        public const String FULLSCREEN_MODE = "Screenmanager Is Fullscreen mode";
        public const String PRESS_ALT = "Screenmanager Press alt to display";

        /// <summary>
        /// Until they are set or deserialized, the strings are null, the bools false and the ints
        /// 0.
        /// </summary>
        [SerializeField]
        private String companyName;
        [SerializeField]
        private String productName;
        [SerializeField]
        private bool defaultIsFullScreen;
        [SerializeField]
        private bool defaultIsNativeResolution;
        [SerializeField]
        private int defaultScreenWidth;
        [SerializeField]
        private int defaultScreenHeight;
        [SerializeField]
        private bool displayResolutionDialog;
        [SerializeField]
        private bool enforceSettings;

        /// <summary>
        /// String == compares by value, ordinally, and treats two nulls as equal. So assigning null
        /// when the field is already null returns early.
        /// </summary>
        public String CompanyName
        {
            get { return this.companyName; }
            set
            {
                if (this.companyName == value)
                    return;

                this.companyName = value;
            }
        }

        public String ProductName
        {
            get { return this.productName; }
            set
            {
                if (this.productName == value)
                    return;

                this.productName = value;
            }
        }

        public bool DefaultIsFullScreen
        {
            get { return this.defaultIsFullScreen; }
            set
            {
                if (this.defaultIsFullScreen == value)
                    return;

                this.defaultIsFullScreen = value;
            }
        }

        public bool DefaultIsNativeResolution
        {
            get { return this.defaultIsNativeResolution; }
            set
            {
                if (this.defaultIsNativeResolution == value)
                    return;

                this.defaultIsNativeResolution = value;
            }
        }

        /// <summary>
        /// Any int is accepted, including zero and negative values, because there is no range check
        /// here.
        /// </summary>
        public int DefaultScreenWidth
        {
            get { return this.defaultScreenWidth; }
            set
            {
                if (this.defaultScreenWidth == value)
                    return;

                this.defaultScreenWidth = value;
            }
        }

        public int DefaultScreenHeight
        {
            get { return this.defaultScreenHeight; }
            set
            {
                if (this.defaultScreenHeight == value)
                    return;

                this.defaultScreenHeight = value;
            }
        }

        /// <summary>
        /// Like the other setters, this one only stores the value; nothing in this class acts on
        /// it.
        /// </summary>
        public bool DisplayResolutionDialog
        {
            get { return this.displayResolutionDialog; }
            set
            {
                if (this.displayResolutionDialog == value)
                    return;

                this.displayResolutionDialog = value;
            }
        }

        public bool EnforceSettings
        {
            get { return this.enforceSettings; }
            set
            {
                if (this.enforceSettings == value)
                    return;

                this.enforceSettings = value;
            }
        }
    }
}
