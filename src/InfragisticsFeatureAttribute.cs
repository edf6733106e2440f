/*
 * Tags an assembly, type or member with a feature name, subfeature name, version string and
 * exclude flag, all of them stored and read back unchanged. The Conditional("DEBUG") attribute
 * makes the compiler keep a usage only when the code applying it defines DEBUG, so Release builds
 * carry none.
 */
namespace Infragistics
{
	using System;
using System.ComponentModel.Design;

    /// <summary>
    /// With Inherited set to false, a derived class or an overriding member does not report the
    /// attribute placed on its base.
    /// </summary>
    [Serializable()]
	[AttributeUsage(	AttributeTargets.Assembly |
				        AttributeTargets.Class | 
				        AttributeTargets.Struct | 
				        AttributeTargets.Enum |
				        AttributeTargets.Constructor | 
				        AttributeTargets.Method |
				        AttributeTargets.Property |
				        AttributeTargets.Field |
				        AttributeTargets.Event |
				        AttributeTargets.Interface |
				        AttributeTargets.Delegate,
				        Inherited = false)]
	[System.Diagnostics.Conditional("DEBUG")]	// because we don't need this information at runtime, we can save getting the attribute instance by completely excluding it's association with Release versions.
	internal class InfragisticsFeatureAttribute : Attribute
	{
		#region Member Variables

		/// <summary>
		/// All four fields stay null or false until a named argument sets them.
		/// </summary>
		private string	featureName;
		private string	subfeatureName;
		private string	version;
		private bool	exclude;

		#endregion Member Variables

		#region Constructor

		/// <summary>
		/// This constructor takes no arguments, so each value is set as a named property argument
		/// where the attribute is applied.
		/// </summary>
		public InfragisticsFeatureAttribute()
		{
		}

		#endregion Constructor

		#region Properties

        #region Exclude
        public bool Exclude
		{
			get
			{
				return this.exclude;
			}
			set
			{
				this.exclude = value;
			}
		}
        #endregion //Exclude	

        #region FeatureName
        public string FeatureName
		{
			get
			{
				return this.featureName;
			}
			set
			{
				this.featureName = value;
			}
		}
        #endregion //FeatureName	

        #region SubFeatureName
        public string SubFeatureName
		{
			get
			{
				return this.subfeatureName;
			}
			set
			{
				this.subfeatureName = value;
			}
		}
        #endregion //SubFeatureName	

        #region Version
        public string Version
		{
			get
			{
				return this.version;
			}
			set
			{
				this.version = value;
			}
		}
        #endregion //Version	

        #endregion Properties
	}
}
