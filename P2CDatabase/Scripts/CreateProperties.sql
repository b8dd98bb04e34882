create table "p2c_Properties" (
    "Name" varchar(100) not null primary key,
    "Value" blob sub_type text
)#

create procedure p2c_AddProperty ("Name" varchar(100), "Value" blob sub_type text)
as
begin
    update or insert into "p2c_Properties" ("Name", "Value") values (:"Name", :"Value") matching ("Name");
end#
