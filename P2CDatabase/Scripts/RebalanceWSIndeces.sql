set statistics index "p2c_WSHashes_Md5"#
set statistics index "p2c_WSHashes_Group"#
