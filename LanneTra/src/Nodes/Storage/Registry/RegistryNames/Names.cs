/*
 * Holds string keys for registry properties: key and value names, value data, type and hashes,
 * security record offset, key index, hash, subkey count and ACE fields, plus two object paths for
 * SACL and DACL. Because they are const, each value is compiled into its callers, so changing one
 * means rebuilding them.
 */
namespace LanneTra.Nodes.Storage.Registry.RegistryNames
{
	public class Names
	{
		public const string reg_prop_key_name = "key_name";
		public const string reg_prop_val_name = "val_name";
		public const string reg_prop_val_data = "val_data";
		public const string reg_prop_val_type = "val_type";
		public const string reg_prop_val_md5  = "val_md5";
		public const string reg_prop_val_sha1  = "val_sha1";
		public const string reg_obj_sacl      = "Registry/SACL";
		public const string reg_obj_dacl      = "Registry/DACL";
		public const string reg_prop_key_sk_rec = "sk_record_offset";
		public const string reg_prop_key_index = "key_index";
		public const string reg_prop_key_hash = "key_hash";
		public const string reg_prop_key_number_of_subkeys = "number_of_subkeys";
		public const string reg_prop_ace_type = "ace_type";
		public const string reg_prop_ace_sid = "ace_sid";
		public const string reg_prop_ace_permissions = "ace_permissions";
		public const string reg_prop_ace_dwpermissions = "ace_dwpermissions";
		public const string reg_prop_ace_flags = "ace_flags";
	};
}
