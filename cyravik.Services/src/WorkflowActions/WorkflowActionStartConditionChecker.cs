/*
 * Decides whether one task action template should run for a workflow task. An action with no start
 * condition runs; a task-result condition is compared as text with the task's result, and an
 * expression condition is evaluated to a bool, with any evaluation error counted as not running.
 * Condition types other than these two also let the action run.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.WorkflowModel;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper.ConditionHelper;
using Microsoft.Scripting.Hosting;
using Newtonsoft.Json;
using NHibernate;
using NHibernate.Criterion;
using Spring.Core.TypeResolution;
using System;
using System.Collections.Generic;
namespace cyravik.Services.WorkflowActions
{
	internal class WorkflowActionStartConditionChecker
	{
		private Dictionary<string, object> _dictValues = null;
		private int _tempVariableCounter = 0;

		static WorkflowActionStartConditionChecker()
		{
			// Runs once per process before first use and makes System.Environment available under
			// the alias "Environment" to Spring type resolution.
			TypeRegistry.RegisterType("Environment", typeof(System.Environment));
		}

		#region log4net
		protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
		#endregion

		internal bool ShouldRunThisAction(dtoWorkflow dtoW, dtoTask dtoT, Dictionary<string, Object> workflowFieldsReplacementDictionary, TaskActionTemplate taskAction)
		{
			bool retVal = true;

			if (!string.IsNullOrEmpty(taskAction.StartCondition))
			{
				if (taskAction.StartConditionType == dvActionStartConditionType.StartOnTaskResult)
				{
					// Culture-aware, case-insensitive comparison: condition "Approved" matches
					// result "APPROVED", while a null task result never matches.
					if (!taskAction.StartCondition.Equals(dtoT.Taskresult, StringComparison.CurrentCultureIgnoreCase))
					{
						retVal = false;
					}
					_log.DebugFormat("Checking workflow action condition for action {0} in workflow {1} (ID: {2}) / task {3} (ID: {4}) // Expected TaskResult: {5} // Result: {6}",
						taskAction.ActionClass, dtoW.Workflowname, dtoW.Workflowid, dtoT.Tasktemplate, dtoT.Taskid, taskAction.StartCondition, retVal);
				}
				else if (taskAction.StartConditionType == dvActionStartConditionType.StartOnExpression)
				{
					// if expression can not be transformed, skip the action
					// if result of expression is false, skip the action
					try
					{
						// Field values come from the replacement dictionary; any exception the
						// evaluation throws lands in the catch below and skips the action.
						retVal = ConditionEvaluator.Eval<bool>(null, taskAction.StartCondition, workflowFieldsReplacementDictionary);
						_log.DebugFormat("Checking workflow action condition for action {0} in workflow {1} (ID: {2}) / task {3} (ID: {4}) // Condition: {5} // Result: {6}",
						  taskAction.ActionClass, dtoW.Workflowname, dtoW.Workflowid, dtoT.Tasktemplate, dtoT.Taskid, taskAction.StartCondition, retVal);
					}
					catch (Exception hex)
					{
						retVal = false;
						string hchEx = string.Format("Error evaluating workflow action start condition: {0}. Skipping action {1} in workflow ID {2} / task {3}",
							taskAction.StartCondition, taskAction.ActionClass, dtoW.Workflowid, dtoT.Taskid);

						_log.Error(hchEx, hex);
					}
				}
			}

			return retVal;
		}

	}
}
