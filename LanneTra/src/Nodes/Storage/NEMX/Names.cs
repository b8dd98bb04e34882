namespace LanneTra.Nodes.Storage.NEMX
{
    /// <summary>
    /// Contain available node names
    /// </summary>
    public class Names
    {
        /// <summary>
        /// database node name
        /// </summary>
        public const string database_name = "NEMX/Database";
        
        /// <summary>
        /// mailbox node name
        /// </summary>
        public const string mailbox_name = "NEMX/Mailbox";

        /// <summary>
        /// Calendat folder name
        /// </summary>
        public const string folder_calendar_name = "NEMX/Folder/Calendar";
        
        /// <summary>
        /// Contacts folder name
        /// </summary>
        public const string folder_contacts_name = "NEMX/Folder/Contacts";
        
        /// <summary>
        /// Drafts folder name
        /// </summary>
        public const string folder_drafts_name = "NEMX/Folder/Drafts";
        
        /// <summary>
        /// Journal folder name
        /// </summary>
        public const string folder_journal_name = "NEMX/Folder/Journal";
        
        /// <summary>
        /// Notes folder name
        /// </summary>
        public const string folder_notes_name = "NEMX/Folder/Notes";
        
        /// <summary>
        /// Tasks folder name
        /// </summary>
        public const string folder_tasks_name = "NEMX/Folder/Tasks";

        /// <summary>
        /// Inbox folder name
        /// </summary>
        public const string folder_inbox_name = "NEMX/Folder/Inbox";
        
        /// <summary>
        /// Outbox folder name
        /// </summary>
        public const string folder_outbox_name = "NEMX/Folder/Outbox";
        
        /// <summary>
        /// Sent items folder name
        /// </summary>
        public const string folder_sent_items_name = "NEMX/Folder/Sent Items";
        
        /// <summary>
        /// Deleted items folder name
        /// </summary>
        public const string folder_deleted_items_name = "NEMX/Folder/Deleted Items";
        
        /// <summary>
        /// Top of information store folder name
        /// </summary>
        public const string folder_tois_name = "NEMX/Folder/Top of Information Store";
        
        /// <summary>
        /// Reminders folder name
        /// </summary>
        public const string folder_reminders_name = "NEMX/Folder/Reminders";
        
        /// <summary>
        /// Trash folder name
        /// </summary>
        public const string folder_trash_name = "NEMX/Folder/Trash";
        
        /// <summary>
        /// Orphaned messages folder name
        /// </summary>
        public const string folder_orphaned_name = "NEMX/Folder/[Orphaned messages]";
        
        /// <summary>
        /// System folder name
        /// </summary>
        public const string folder_system_name = "NEMX/Folder/System";

        /// <summary>
        /// ordinary folder name
        /// </summary>
        public const string folder_name = "NEMX/Folder";

        /// <summary>
        /// message node name
        /// </summary>
        public const string message_name = "NEMX/Message";

        /// <summary>
        /// embedded message node name
        /// </summary>
        public const string message_embedded_name = "NEMX/Message/Embedded";
        
        /// <summary>
        /// 'from' node name
        /// </summary>
        public const string message_from_name = "from";

        /// <summary>
        /// normalized subject node name
        /// </summary>
        public const string message_norm_subj_name = "normalized_subject";
        
        /// <summary>
        /// subject prefix node name
        /// </summary>
        public const string message_subj_prefix_name = "subject_prefix";

        /// <summary>
        /// message subject node name
        /// </summary>
        public const string message_subject_name = "subject";

        /// <summary>
        /// sender name node name
        /// </summary>
        public const string message_sender_name_name = "sender_name";
        
        /// <summary>
        /// sender email node name
        /// </summary>
        public const string message_sender_email_name = "sender_email";
        
        /// <summary>
        /// sender address type node name
        /// </summary>
        public const string message_sender_addr_type_name = "sender_addr_type";

        /// <summary>
        ///  represent sender name node name
        /// </summary>
        public const string message_represent_sender_name_name = "represent_sender_name";
        
        /// <summary>
        ///  represent sender email node name
        /// </summary>
        public const string message_represent_sender_email_name = "represent_sender_email";
                
        /// <summary>
        /// internet message ID node name
        /// </summary>
        public const string message_inetmsgid_name = "internet_message_id";
        
        /// <summary>
        /// message class node name
        /// </summary>
        public const string message_class_name = "message_class";
        
        /// <summary>
        /// priority node name
        /// </summary>
        public const string message_priority_name = "priority";
        
        /// <summary>
        /// importance node name
        /// </summary>
        public const string message_importance_name = "importance";
        
        /// <summary>
        /// sensitivity node name
        /// </summary>
        public const string message_sensitivity_name = "sensitivity";
        
        /// <summary>
        /// encrypted node name
        /// </summary>
        public const string message_encrypted_name = "encrypted";
        
        /// <summary>
        /// has attachments node name
        /// </summary>
        public const string message_has_att_name = "has_attachments";
        
        /// <summary>
        /// from me node name
        /// </summary>
        public const string message_from_me_name = "from_me";
        
        /// <summary>
        /// read flag node name
        /// </summary>
        public const string message_read_name = "read";
        
        /// <summary>
        /// soft deleted flag node name
        /// </summary>
        public const string message_soft_deleted_name = "soft_deleted";
        
        /// <summary>
        /// flag node name
        /// </summary>
        public const string message_isflaged_name = "is_flaged";
        
        /// <summary>
        /// reply requested flag node name
        /// </summary>
        public const string message_reply_requested_name = "reply_requested";
        
        /// <summary>
        /// message unmodified flag node name
        /// </summary>
        public const string message_unmodified_name = "unmodified";

        /// <summary>
        /// message size node name
        /// </summary>
        public const string message_size_name = "message_size";

        /// <summary>
        /// message created date node name
        /// </summary>
        public const string message_created_name = "creation_date";
        
        /// <summary>
        /// message modified date node name
        /// </summary>
        public const string message_modified_name = "modification_date";
        
        /// <summary>
        /// send date node name
        /// </summary>
        public const string message_sent_name = "send_date";
        
        /// <summary>
        /// receive date node name
        /// </summary>
        public const string message_received_name = "received_date";
        
        /// <summary>
        /// message deleted date node name
        /// </summary>
        public const string message_deleted_name = "deleted_date";
        
        /// <summary>
        /// auxiliary message information node name
        /// </summary>
        public const string message_auxinfo_name = "aux_info";

        /// <summary>
        /// 'to' node name
        /// </summary>
        public const string message_to_name = "to";
        
        /// <summary>
        /// 'cc' node name
        /// </summary>
        public const string message_cc_name = "cc";
        
        /// <summary>
        /// 'bss' node name
        /// </summary>
        public const string message_bcc_name = "bcc";
                
        /// <summary>
        /// 'to' node name with groups
        /// </summary>
        public const string message_to_with_groups_name = "grp_to";
        
        /// <summary>
        /// 'cc' node name wit groups
        /// </summary>
        public const string message_cc_with_groups_name = "grp_cc";
        
        /// <summary>
        /// 'bcc' node name with groups
        /// </summary>
        public const string message_bcc_with_groups_name = "grp_bcc";

        /// <summary>
        /// messages count node name
        /// </summary>
        public const string messages_count_name = "messages_count";
        
        /// <summary>
        /// RFC node name
        /// </summary>
        public const string message_has_unicode_rfc = "has_unicode_rfc";
        
        /// <summary>
        /// message item class
        /// </summary>
        public const string item_class = "item_class";

        /// <summary>
        /// message item class
        /// </summary>
        public enum ItemClass
        {
            OldStyle,
            
            ReadMessage,
            
            UnreadMessage,
            
            CalendarItem,
            
            TaskItem,
            
            ContactItem,
            
            UnknownItem
        }

        /// <summary>
        /// recipients node name
        /// </summary>
        public const string recipients_name = "NEMX/Recipients";
        
        /// <summary>
        /// To recipients node name
        /// </summary>
        public const string recipients_to_name = "NEMX/Recipients/To";
        
        /// <summary>
        /// Cc recipients node name
        /// </summary>
        public const string recipients_cc_name = "NEMX/Recipients/Cc";
        
        /// <summary>
        /// Bcc recipients node name
        /// </summary>
        public const string recipients_bcc_name = "NEMX/Recipients/Bcc";
        
        /// <summary>
        /// To recipient
        /// </summary>
        public const string recipient_to_name = "NEMX/Recipient/To";
        
        /// <summary>
        /// Cc recipient
        /// </summary>
        public const string recipient_cc_name = "NEMX/Recipient/Cc";
        
        /// <summary>
        /// Bcc recipient
        /// </summary>
        public const string recipient_bcc_name = "NEMX/Recipient/Bcc";
        
        /// <summary>
        /// recipient name node name
        /// </summary>
        public const string recipient_name_name = "name";
        
        /// <summary>
        /// recipient email node name
        /// </summary>
        public const string recipient_email_name = "e-mail_address";

        /// <summary>
        /// Message header node name
        /// </summary>
        public const string header_name = "NEMX/Header";

        /// <summary>
        /// Bodies node name
        /// </summary>
        public const string bodies_name = "NEMX/Bodies";

        /// <summary>
        /// Message plain body node name
        /// </summary>
        public const string body_plain_name = "NEMX/Body/Plain";

        /// <summary>
        /// Message unicode body node name
        /// </summary>
        public const string body_unicode_name = "NEMX/Body/Unicode";
        
        /// <summary>
        /// Message HTML body node name
        /// </summary>
        public const string body_html_name = "NEMX/Body/HTML";
        
        /// <summary>
        /// Message RTF body node name
        /// </summary>
        public const string body_rtf_name = "NEMX/Body/RTF";
        
        /// <summary>
        /// Message body size node name
        /// </summary>
        public const string body_size_name = "size";

        /// <summary>
        /// Attachments node name
        /// </summary>
        public const string attachments_name = "NEMX/Attachments";

        /// <summary>
        /// Attachment node name
        /// </summary>
        public const string attachment_name = "NEMX/Attachment";
        
        /// <summary>
        /// Attachment short name node name
        /// </summary>
        public const string attachment_short_name = "short_name";
        
        /// <summary>
        /// Attachment long name node name
        /// </summary>
        public const string attachment_long_name = "long_name";
        
        /// <summary>
        /// Attachment display name node name
        /// </summary>
        public const string attachment_display_name = "display_name";
        
        /// <summary>
        /// Attachment MIME node name
        /// </summary>
        public const string attachment_mime_tag_name = "mime_tag";
        
        /// <summary>
        /// Attachment method node name
        /// </summary>
        public const string attachment_attach_method_name = "attach_method";
        
        /// <summary>
        /// Attachment creation time node name
        /// </summary>
        public const string attachment_created_name = "creation_time";
        
        /// <summary>
        /// Attachment modification time node name
        /// </summary>
        public const string attachment_modified_name = "modification_time";
        
        /// <summary>
        /// Attachment size node name
        /// </summary>
        public const string attachment_size_name = "size";
        
        /// <summary>
        /// No content
        /// </summary>
        public const string attachment_no_content = "no_content";

        /// <summary>
        /// Calendar item node name
        /// </summary>
        public const string appointment_record = "NEMX/Appointment";
        
        /// <summary>
        /// Calendar item location node name
        /// </summary>
        public const string appointment_location = "appointment_location";
        
        /// <summary>
        /// Calendar item start node name
        /// </summary>
        public const string appointment_start = "appointment_start";
        
        /// <summary>
        /// Calendar item end node name
        /// </summary>
        public const string appointment_end = "appointment_end";
        
        /// <summary>
        /// Calendar item duration node name
        /// </summary>
        public const string appointment_duration = "appointment_duration";
        
        /// <summary>
        /// Calendar item is all day flag node name
        /// </summary>
        public const string appointment_is_all_day = "appointment_is_all_day";
        
        /// <summary>
        /// Calendar item reminder time node name
        /// </summary>
        public const string appointment_reminder_time = "appointment_reminder_time";
        
        /// <summary>
        /// Calendar item reminder minutes node name
        /// </summary>
        public const string appointment_reminder_min = "appointment_reminder_min";
        
        /// <summary>
        /// Calendar item is reminder set node name
        /// </summary>
        public const string appointment_reminder_set = "appointment_reminder_set";
        
        /// <summary>
        /// Calendar item is complete node name
        /// </summary>
        public const string appointment_is_complete = "appointment_is_complete";
        
        /// <summary>
        /// Calendar item is reccurence node name
        /// </summary>
        public const string appointment_is_recurence = "appointment_is_recurence";
        
        /// <summary>
        /// Calendar item is recurrence string node name
        /// </summary>
        public const string appointment_recurence = "appointment_recurence";
        
        /// <summary>
        /// Calendar item body node name
        /// </summary>
        public const string appointment_body = "appointment_body";
        
        /// <summary>
        /// Calendar item busy status node name
        /// </summary>
        public const string appointment_busy_status = "appointment_busy_status";
        
        /// <summary>
        /// Calendar item response requested node name
        /// </summary>
        public const string appointment_response_requested = "appointment_response_requested";
        
        /// <summary>
        /// Calendar item category node name
        /// </summary>
        public const string appointment_category = "appointment_category";

        /// <summary>
        /// Contact record node name
        /// </summary>
        public const string contacts_record = "NEMX/Contact";
        
        /// <summary>
        /// Contact nick name node name
        /// </summary>
        public const string contacts_nick_name = "contacts_nick_name";
        
        /// <summary>
        /// Contact full name node name
        /// </summary>
        public const string contacts_full_name = "contacts_full_name";
        
        /// <summary>
        /// Contact first name node name
        /// </summary>
        public const string contacts_first_name = "contacts_first_name";
        
        /// <summary>
        /// Contact middle name node name
        /// </summary>
        public const string contacts_middle_name = "contacts_middle_name";
        
        /// <summary>
        /// Contact last name node name
        /// </summary>
        public const string contacts_last_name = "contacts_last_name";
        
        /// <summary>
        /// Contact e-mail node name
        /// </summary>
        public const string contacts_email = "contacts_email";

        /// <summary>
        /// Contact address node name
        /// </summary>
        public const string contacts_address = "contacts_address";

        /// <summary>
        /// Contact city node name
        /// </summary>
        public const string contacts_city = "contacts_city";
        
        /// <summary>
        /// Contact country node name
        /// </summary>
        public const string contacts_country = "contacts_country";
        
        /// <summary>
        /// Contact state node name
        /// </summary>
        public const string contacts_state = "contacts_state";
        
        /// <summary>
        /// Contact zip node name
        /// </summary>
        public const string contacts_zip = "contacts_zip";
        
        /// <summary>
        /// Contact phone node name
        /// </summary>
        public const string contacts_phone = "contacts_phone";
        
        /// <summary>
        /// Contact fax node name
        /// </summary>
        public const string contacts_fax = "contacts_fax";
        
        /// <summary>
        /// Contact mobile phone node name
        /// </summary>
        public const string contacts_mobile = "contacts_mobile";
        
        /// <summary>
        /// Contact web site node name
        /// </summary>
        public const string contacts_web = "contacts_web";
        
        /// <summary>
        /// Contact title node name
        /// </summary>
        public const string contacts_title = "contacts_title";
        
        /// <summary>
        /// Contact company node name
        /// </summary>
        public const string contacts_company = "contacts_company";
        
        /// <summary>
        /// Contact business address node name
        /// </summary>
        public const string contacts_adress_work = "contacts_adress_work";

        /// <summary>
        /// Contact business city node name
        /// </summary>
        public const string contacts_city_work = "contacts_city_work";
        
        /// <summary>
        /// Contact business country node name
        /// </summary>
        public const string contacts_country_work = "contacts_country_work";
        
        /// <summary>
        /// Contact business state node name
        /// </summary>
        public const string contacts_state_work = "contacts_state_work";
        
        /// <summary>
        /// Contact business zip node name
        /// </summary>
        public const string contacts_zip_work = "contacts_zip_work";
        
        /// <summary>
        /// Contact business phone node name
        /// </summary>
        public const string contacts_phone_work = "contacts_phone_work";
        
        /// <summary>
        /// Contact business fax node name
        /// </summary>
        public const string contacts_fax_work = "contacts_fax_work";
        
        /// <summary>
        /// Contact business mobile node name
        /// </summary>
        public const string contacts_mobile_work = "contacts_mobile_work";
        
        /// <summary>
        /// Contact business web site node name
        /// </summary>
        public const string contacts_web_work = "contacts_web_work";

        /// <summary>
        /// Contatc other e-mails node name
        /// </summary>
        public const string contacts_other_mails = "contacts_other_mails";

        /// <summary>
        /// Contatc other phones node name
        /// </summary>
        public const string contacts_other_phones = "contacts_other_phones";

        /// <summary>
        /// Contatc other web addresses node name
        /// </summary>
        public const string contacts_other_web = "contacts_other_web";

        /// <summary>
        /// Contact notes node name
        /// </summary>
        public const string contacts_notes = "contacts_notes";

        /// <summary>
        /// Task GUI node name
        /// </summary>
        public const string task_gui = "Task";
        
        /// <summary>
        /// Task node name
        /// </summary>
        public const string task = "tasks/task";

        /// <summary>
        /// Task record node name
        /// </summary>
        public const string task_record = "NEMX/Task";
        
        /// <summary>
        /// Task status node name
        /// </summary>
        public const string task_status = "task_status";
        
        /// <summary>
        /// Task percent complete node name
        /// </summary>
        public const string task_percent_complete = "task_percent_complete";
        
        /// <summary>
        /// Task is accepted node name
        /// </summary>
        public const string task_is_accepted = "task_is_accepted";
        
        /// <summary>
        /// Task is team task node name
        /// </summary>
        public const string task_is_team_task = "task_is_team_task";
        
        /// <summary>
        /// Task start date node name
        /// </summary>
        public const string task_start_date = "task_start_date";
        
        /// <summary>
        /// Task due date node name
        /// </summary>
        public const string task_due_date = "task_due_date";
        
        /// <summary>
        /// Task date completed node name
        /// </summary>
        public const string task_date_completed = "task_date_completed";
        
        /// <summary>
        /// Task actual effort in minutes node name
        /// </summary>
        public const string task_actual_effort_in_min = "task_actual_effort_in_min";
        
        /// <summary>
        /// Task total effort in minutes node name
        /// </summary>
        public const string task_total_effort_in_min = "task_total_effort_in_min";
        
        /// <summary>
        /// Task state node name
        /// </summary>
        public const string task_task_state = "task_task_state";
        
        /// <summary>
        /// Task date last update node name
        /// </summary>
        public const string task_date_last_update = "task_date_last_update";
        
        /// <summary>
        /// Task is recurrence node name
        /// </summary>
        public const string task_is_recurence = "task_is_recurence";
        
        /// <summary>
        /// Task status is completed node name
        /// </summary>
        public const string task_is_status_complete = "task_is_status_complete";
        
        /// <summary>
        /// Task history node name
        /// </summary>
        public const string task_task_history = "task_task_history";
        
        /// <summary>
        /// Task is updated node name
        /// </summary>
        public const string task_is_task_updates = "task_is_task_updates";
        
        /// <summary>
        /// Task is completed node name
        /// </summary>
        public const string task_is_complete = "task_is_complete";
        
        /// <summary>
        /// Task owner node name
        /// </summary>
        public const string task_owner = "task_owner";
        
        /// <summary>
        /// Task multiple recipients node name
        /// </summary>
        public const string task_multiple_recipients = "task_multiple_recipients";
        
        /// <summary>
        /// Task assigner node name
        /// </summary>
        public const string task_assigner = "task_assigner";
        
        /// <summary>
        /// Task last user node name
        /// </summary>
        public const string task_last_user = "task_last_user";
        
        /// <summary>
        /// Task ordina node name
        /// </summary>
        public const string task_ordinal = "task_ordina";
        
        /// <summary>
        /// Task is not completed
        /// </summary>
        public const string task_is_no_complete = "task_is_no_complete";
        
        /// <summary>
        /// Task last delegate node name
        /// </summary>
        public const string task_last_delegate = "task_last_delegate";
        
        /// <summary>
        /// Task role node name
        /// </summary>
        public const string task_role = "task_role";
        
        /// <summary>
        /// Task ownership node name
        /// </summary>
        public const string task_ownership = "task_ownership";
        
        /// <summary>
        /// Task acceptance state node name
        /// </summary>
        public const string task_acceptance_state = "task_acceptance_state";
        
        /// <summary>
        /// Task fix offline node name
        /// </summary>
        public const string task_fix_offline = "task_fix_offline";
        
        /// <summary>
        /// Task priority node name
        /// </summary>
        public const string task_priority = "task_priority";
        
        /// <summary>
        /// Skip items count node name
        /// </summary>
        public const string skip_items_count = "skip_items_count";

        /// <summary>
        /// Skip items total count node name
        /// </summary>
        public const string skip_items_count_total = "skip_items_count_total";
    }
}
