/*
 * Holds drive descriptions as plain data objects and formats them for display. LogicalDriveInfo
 * keeps one mounted volume's label, file system, sizes, type and compression flag, and renders
 * them either as a multi-line report or as a one-line summary. PhysicalDriveInfo wraps a device
 * name, friendly name and info text. ExtendedPhysicalDriveInfo stores a disk's media details and
 * geometry, together with a list of ExtendedPartitionInfo entries. Nothing here reads the drives
 * itself: callers fill the fields, and the classes only store and format them.
 */
namespace LanneTra.NativeWrappers
{
    using System;
    using System.Drawing;
	using System.Text;
	using System.Collections.Generic;
    using System.IO;

    using UtilsLib.Utills;
    using UtilsLib.Native;

    /// <summary>
    /// Logical drive information container
    /// </summary>
	public class LogicalDriveInfo
	{
		public string Label;
		public string MountPath;
		public string Serial;
		public string FileSystemName;
		/// <summary>
		/// Byte counts, turned into readable sizes by DriveSizeToStringConvertor in both
		/// BuildInfoString and ToString.
		/// </summary>
		public Int64 TotalBytes;
		public Int64 FreeBytes;
		public DriveType Type;
		public bool Compressed;

		/// <summary>
		/// Returns an empty string for values not listed. NoRootDirectory shares the unknown label.
		/// </summary>
		public string DriveTypeToString(DriveType Type)
		{
			StringBuilder sb = new StringBuilder();
			// The parameter shadows the Type field; BuildInfoString passes the field in.
			switch (Type)
			{
				case DriveType.Unknown:
					sb.Append("Unknown type");
					break;
				case DriveType.NoRootDirectory:
					sb.Append("Unknown type");
					break;
				case DriveType.Removable:
					sb.Append("Removable Disk");
					break;
				case DriveType.Fixed:
					sb.Append("Local Fixed Disk");
					break;
				case DriveType.Network:
					sb.Append("Network Disk");
					break;
				case DriveType.CDRom:
					sb.Append("CDRom Disk");
					break;
				case DriveType.Ram:
					sb.Append("RAM Disk");
					break;
			}
			return sb.ToString();
		}
		/// <summary>
		/// Builds media description string
		/// </summary>
		/// <returns>Description string</returns>
		public string BuildInfoString()
		{
			StringBuilder sb = new StringBuilder();
			// Each of the eight lines ends with CRLF, including the last one. A null string field
			// appends nothing and leaves just the label.
			sb.Append("Name: ");sb.Append(MountPath);sb.Append("\r\n");
			sb.Append("Label: ");sb.Append(Label);sb.Append("\r\n");
			sb.Append("Serial: ");sb.Append(Serial);sb.Append("\r\n");
			sb.Append("File system: ");sb.Append(FileSystemName);sb.Append("\r\n");
			sb.Append("Total size: ");sb.Append(DriveSizeToStringConvertor.sizeStringFromLong(TotalBytes, true));sb.Append("\r\n");
			sb.Append("Free size: ");sb.Append(DriveSizeToStringConvertor.sizeStringFromLong(FreeBytes, true));sb.Append("\r\n");
			sb.Append("Compressed: ");sb.Append(Compressed?"Yes":"No");sb.Append("\r\n");
			// Values that DriveTypeToString does not list give an empty description after the
			// label.
			sb.Append("Description: ");sb.Append(DriveTypeToString(Type));sb.Append("\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Builds media description string
		/// </summary>
		/// <returns>Description string</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// Produces the shape "MountPath (free free of total)", with both sizes formatted by
			// the same converter.
			sb.Append(MountPath);
			sb.Append(" (");sb.Append(DriveSizeToStringConvertor.sizeStringFromLong(FreeBytes, false));
			sb.Append(" free of ");sb.Append(DriveSizeToStringConvertor.sizeStringFromLong(TotalBytes, false));
			sb.Append(")");
			return sb.ToString();
		}
	}

	/// <summary>
	/// Physical drive wrapper class
	/// </summary>
	public class PhysicalDriveInfo
	{
		/// <summary>
		/// The friendly name is used only in ToString and has no accessor.
		/// </summary>
		private string name;
		private string friendlyName;
		private string info;
		
		/// <summary>
		/// Stores the three strings as given, with no null checks; in this class only the
		/// constructor assigns them.
		/// </summary>
		public PhysicalDriveInfo(string name, string friendlyName, string info)
		{
			this.name = name;
			this.friendlyName = friendlyName;
			this.info = info;
		}

		public string Name
		{
			get { return name; }
		}

		public string Info
		{
			get { return this.info; }
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// Produces "name - friendlyName".
			sb.Append(this.name);
			sb.Append(" - ");
			sb.Append(this.friendlyName);
			return sb.ToString();
		}
	}

    /// <summary>
    /// Various part of media descriptions, available from drive extentions
    /// </summary>
	public class ExtendedPartitionInfo
	{
        public string Name;
        public string Letter;
        public bool Hidden;
        public bool ActivePartition;
        public string FileSystem;
        public string Type;
        public Int64 StartSector;
        public Int64 Size;
	}

    /// <summary>
    /// Media detailed descriptions, available from drive extentions
    /// </summary>
	public class ExtendedPhysicalDriveInfo
	{
        public string MediaType;       
		public string FriendlyName;
		public string VendorSerial;
		public string BussType;

        public bool ReadOnly;
        public bool BootDisk;

		/// <summary>
		/// Geometry values are stored as given; nothing in this class derives TotalSize from them.
		/// </summary>
		public Int64 Cylinder;
		public Int64 TracksPerCylinder;
		public Int64 SectorsPerTrack;
		public Int64 BytesPerSector;
		public Int64 TotalSize;

		/// <summary>
		/// Initialized at construction, so the list starts empty rather than null and callers add
		/// partitions to it.
		/// </summary>
		public List<ExtendedPartitionInfo> PartitionsDescription = new List<ExtendedPartitionInfo>();
	}
}
