/*
 * A named condition whose settings live in a Properties bag; the bag also supplies the action to
 * take when the condition fails, and the validity check is handed to PermissionEvaluator.
 */
using System;

namespace dorlafen.Framework.Command
{
    public class Condition : ICondition
    {
        string name;
        Properties properties;
        ConditionFailedAction action;

        public ConditionFailedAction Action
        {
            get { return action; }
            set { action = value; }
        }

        #region ICondition Members

        public string Name
        {
            get { return name; }
        }

        public string this[string key]
        {
            get { return properties[key]; }
        }

        public Properties Properties
        {
            get
            {
                return properties;
            }
        }

        #endregion

        public Condition(string name, Properties properties)
        {
            this.name = name;
            this.properties = properties;
            
            // Reading with a default also stores Exclude in the bag when "action" is absent, so
            // later reads of Properties see it; a null bag throws here.
            action = properties.Get<ConditionFailedAction>("action",
                Command.ConditionFailedAction.Exclude);
        }

        public bool IsValid(object caller)
        {
            PermissionEvaluator e = new PermissionEvaluator();
            return e.IsValid(caller, this);
        }
    }
}
