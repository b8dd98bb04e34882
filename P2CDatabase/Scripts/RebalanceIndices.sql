set statistics index "p2c_Md5s_Value"#
set statistics index "p2c_Md5s_Group"#
