using System.Reflection;
using System.Resources;

namespace TORBENIX.Conversion.Properties
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager localResourceManager = new global::System.Resources.ResourceManager("TORBENIX.Conversion.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = localResourceManager;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static byte[] _1080i50_40_bd
        {
            get
            {
                object obj = ResourceManager.GetObject("_1080i50_40_bd", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _112_dual
        {
            get
            {
                object obj = ResourceManager.GetObject("_112_dual", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _112_joint
        {
            get
            {
                object obj = ResourceManager.GetObject("_112_joint", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _112_mono
        {
            get
            {
                object obj = ResourceManager.GetObject("_112_mono", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _112_sereo
        {
            get
            {
                object obj = ResourceManager.GetObject("_112_sereo", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _128_dual
        {
            get
            {
                object obj = ResourceManager.GetObject("_128_dual", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _128_joint
        {
            get
            {
                object obj = ResourceManager.GetObject("_128_joint", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _128_mono
        {
            get
            {
                object obj = ResourceManager.GetObject("_128_mono", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _128_sereo
        {
            get
            {
                object obj = ResourceManager.GetObject("_128_sereo", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _160_dual
        {
            get
            {
                object obj = ResourceManager.GetObject("_160_dual", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _160_joint
        {
            get
            {
                object obj = ResourceManager.GetObject("_160_joint", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _160_mono
        {
            get
            {
                object obj = ResourceManager.GetObject("_160_mono", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _160_sereo
        {
            get
            {
                object obj = ResourceManager.GetObject("_160_sereo", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _192_dual
        {
            get
            {
                object obj = ResourceManager.GetObject("_192_dual", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _192_joint
        {
            get
            {
                object obj = ResourceManager.GetObject("_192_joint", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _192_mono
        {
            get
            {
                object obj = ResourceManager.GetObject("_192_mono", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _192_sereo
        {
            get
            {
                object obj = ResourceManager.GetObject("_192_sereo", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _2_0_160
        {
            get
            {
                object obj = ResourceManager.GetObject("_2_0_160", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _2_0_192
        {
            get
            {
                object obj = ResourceManager.GetObject("_2_0_192", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _2_0_224
        {
            get
            {
                object obj = ResourceManager.GetObject("_2_0_224", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _2_0_256
        {
            get
            {
                object obj = ResourceManager.GetObject("_2_0_256", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _2_0_320
        {
            get
            {
                object obj = ResourceManager.GetObject("_2_0_320", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _2_0_384
        {
            get
            {
                object obj = ResourceManager.GetObject("_2_0_384", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _2_0_448
        {
            get
            {
                object obj = ResourceManager.GetObject("_2_0_448", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _2_0_640
        {
            get
            {
                object obj = ResourceManager.GetObject("_2_0_640", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _224_dual
        {
            get
            {
                object obj = ResourceManager.GetObject("_224_dual", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _224_joint
        {
            get
            {
                object obj = ResourceManager.GetObject("_224_joint", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _224_mono
        {
            get
            {
                object obj = ResourceManager.GetObject("_224_mono", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _224_sereo
        {
            get
            {
                object obj = ResourceManager.GetObject("_224_sereo", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _256_dual
        {
            get
            {
                object obj = ResourceManager.GetObject("_256_dual", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _256_joint
        {
            get
            {
                object obj = ResourceManager.GetObject("_256_joint", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _256_mono
        {
            get
            {
                object obj = ResourceManager.GetObject("_256_mono", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _256_sereo
        {
            get
            {
                object obj = ResourceManager.GetObject("_256_sereo", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _320_dual
        {
            get
            {
                object obj = ResourceManager.GetObject("_320_dual", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _320_joint
        {
            get
            {
                object obj = ResourceManager.GetObject("_320_joint", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _320_mono
        {
            get
            {
                object obj = ResourceManager.GetObject("_320_mono", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _320_sereo
        {
            get
            {
                object obj = ResourceManager.GetObject("_320_sereo", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _5_0_224
        {
            get
            {
                object obj = ResourceManager.GetObject("_5_0_224", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _5_0_256
        {
            get
            {
                object obj = ResourceManager.GetObject("_5_0_256", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _5_0_320
        {
            get
            {
                object obj = ResourceManager.GetObject("_5_0_320", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _5_0_384
        {
            get
            {
                object obj = ResourceManager.GetObject("_5_0_384", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _5_0_448
        {
            get
            {
                object obj = ResourceManager.GetObject("_5_0_448", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _5_0_640
        {
            get
            {
                object obj = ResourceManager.GetObject("_5_0_640", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _5_1_224
        {
            get
            {
                object obj = ResourceManager.GetObject("_5_1_224", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _5_1_256
        {
            get
            {
                object obj = ResourceManager.GetObject("_5_1_256", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _5_1_320
        {
            get
            {
                object obj = ResourceManager.GetObject("_5_1_320", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _5_1_384
        {
            get
            {
                object obj = ResourceManager.GetObject("_5_1_384", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _5_1_448
        {
            get
            {
                object obj = ResourceManager.GetObject("_5_1_448", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _5_1_640
        {
            get
            {
                object obj = ResourceManager.GetObject("_5_1_640", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _64_mono
        {
            get
            {
                object obj = ResourceManager.GetObject("_64_mono", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _80_mono
        {
            get
            {
                object obj = ResourceManager.GetObject("_80_mono", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _96_dual
        {
            get
            {
                object obj = ResourceManager.GetObject("_96_dual", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _96_joint
        {
            get
            {
                object obj = ResourceManager.GetObject("_96_joint", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _96_mono
        {
            get
            {
                object obj = ResourceManager.GetObject("_96_mono", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] _96_sereo
        {
            get
            {
                object obj = ResourceManager.GetObject("_96_sereo", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static global::System.Drawing.Bitmap imgBackground
        {
            get
            {
                object obj = ResourceManager.GetObject("imgBackground", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap logo_large
        {
            get
            {
                object obj = ResourceManager.GetObject("logo_large", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static byte[] out_1080i25_40
        {
            get
            {
                object obj = ResourceManager.GetObject("out_1080i25_40", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] out_1080i25_41
        {
            get
            {
                object obj = ResourceManager.GetObject("out_1080i25_41", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] out_1080i30_40
        {
            get
            {
                object obj = ResourceManager.GetObject("out_1080i30_40", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] out_1080i30_41
        {
            get
            {
                object obj = ResourceManager.GetObject("out_1080i30_41", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] out_720p_50_40
        {
            get
            {
                object obj = ResourceManager.GetObject("out_720p_50_40", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] out_720p_50_41
        {
            get
            {
                object obj = ResourceManager.GetObject("out_720p_50_41", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
