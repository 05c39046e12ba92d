/*
 * Exposes a workflow's stored values as a dictionary with upper-cased keys and buffers every
 * change in memory. InitWorkflowValueDictionary must run first: it loads the Workflowvalue rows
 * into the cache and keeps a separate snapshot of them. Callers read and edit entries through the
 * IDictionary members, which upper-case every key they take. FinalizeWorkflowValueDictionary
 * compares cache with snapshot and updates, inserts or deletes rows in the given session, marking
 * each written property Dirty. Errors in both phases are logged and not rethrown.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;
using NHibernate.Criterion;
using ServiceStack.Text;
using System;
using System.Collections.Generic;
using System.Linq;
namespace cyravik.Services.WorkflowActions
{

	public class WorkflowValueDictionary : IDictionary<string, dvObjectProperty>
	{
		private dtoWorkflow _w;
		/// <summary>
		/// Null until Init runs, so every IDictionary member throws before that.
		/// </summary>
		private IDictionary<string, dvObjectProperty> _cacheDictionary = null;
		/// <summary>
		/// Snapshot from Init; Finalize uses its keys to tell existing fields from new and removed
		/// ones.
		/// </summary>
		private IDictionary<string, dvObjectProperty> _originalDictionary = null;

		protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

		public WorkflowValueDictionary(dtoWorkflow w)
		{
			_w = w;
		}

		public void InitWorkflowValueDictionary(NHibernate.ISession session)
		{
			try
			{
				_cacheDictionary = new Dictionary<string, dvObjectProperty>();
				ICriteria crit = session.CreateCriteria<Workflowvalue>()
					.Add(Restrictions.Eq("Workflow.Workflowid", _w.Workflowid));

				var wfValues = crit.List<Workflowvalue>();
				foreach (var field in wfValues)
				{
					// Only the value slot matching the type code is filled, and a code outside B,
					// C, D, N and S keeps the entry with no value. Rows whose keys differ only in
					// case collapse into one entry, with the later row in the result list winning.
					dvObjectProperty p = new dvObjectProperty
					{
						FieldName = field.Itemkey.ToUpper(),
						FieldType = field.Itemdatatype.ToUpper()
					};

					switch (p.FieldType)
					{
						case "B": p.FieldValueBool = field.Itemvaluebool; break;
						case "C": p.FieldValueCurrency = field.Itemvaluecurrency; break;
						case "D": p.FieldValueDateTime = field.Itemvaluedatetime; break;
						case "N": p.FieldValueNumeric = field.Itemvaluenumeric; break;
						case "S": p.FieldValueString = field.Itemvaluestring; break;
					}
					_cacheDictionary[p.FieldName] = p;
				}
			}
			catch (Exception ex)
			{
				string hchEx = string.Format("Workflow engine error (WorkflowValueDictionary.Init): Unhandled exception while fetching workflow values for workflow ID {0}", _w.Workflowid);
				_log.Error(hchEx, ex);
			}
			// Runs even after a failed load, so the snapshot matches whatever part of the cache
			// was filled. The JSON round trip yields new property objects, so later edits to
			// cached entries cannot reach the snapshot.
			var json = ServiceStack.Text.JsonSerializer.SerializeToString(_cacheDictionary);
			_originalDictionary = ServiceStack.Text.JsonSerializer.DeserializeFromString<IDictionary<string, dvObjectProperty>>(json);
		}

		public void FinalizeWorkflowValueDictionary(NHibernate.ISession session)
		{
			try
			{
				Workflow hchWorkflow = session.Get<Workflow>(_w.Workflowid);

				foreach (var entry in _cacheDictionary)
				{
					// A key present at load time means an existing row to update or delete.
					if (_originalDictionary.ContainsKey(entry.Key.ToUpper()))
					{
						// update field in ps
						Workflowvalue persistedWv = session.CreateCriteria<Workflowvalue>()
						 .Add(Restrictions.Eq("Workflow", hchWorkflow))
						 .Add(Restrictions.Eq("Itemkey", entry.Key).IgnoreCase())
						 .AddOrder(NHibernate.Criterion.Order.Desc("Workflowvalueid"))
						 .SetMaxResults(1)
						 .UniqueResult<Workflowvalue>();

						// The query picks the row with the highest Workflowvalueid whose key
						// matches ignoring case, so only that one row is updated or deleted.
						if (persistedWv != null)
						{
							// A null value deletes that one row; deleting every case variant
							// happens only in the snapshot loop below, for keys missing from the
							// cache.
							if (entry.Value != null)
							{
								// A type change is refused: a field loaded as "N" and set to "S"
								// is logged and left as it is in the database.
								if (string.IsNullOrEmpty(entry.Value.FieldType) ||
									entry.Value.FieldType.ToUpper() != persistedWv.Itemdatatype.ToUpper())
								{
									string hchEx = string.Format("Workflow engine error (WorkflowValueDictionary.Finalize): Cannot change field type of workflow value {0} for workflow ID {1}",
										entry.Key, _w.Workflowid);
									_log.Warn(hchEx);
									continue;
								}

								// Also refused when the property's own FieldName no longer matches
								// its key, e.g. an entry stored under AMOUNT whose FieldName was
								// set to TOTAL.
								if (string.IsNullOrEmpty(entry.Value.FieldName) ||
									entry.Value.FieldName.ToUpper() != entry.Key.ToUpper())
								{
									string hchEx = string.Format("Workflow engine error (WorkflowValueDictionary.Finalize): Cannot store field with differing field name in dictionary and database! Details: workflow value {0} for workflow ID {1}", entry.Key, _w.Workflowid);
									_log.Warn(hchEx);
									continue;
								}

								// The update and the Dirty flag happen only when a value actually
								// differs from the row.
								bool updated = UpdateWorkflowvalueFromProperty(persistedWv, entry.Value);
								if (updated)
								{
									session.Update(persistedWv);
									entry.Value.Dirty = true;
								}
							}
							else
							{
								// delete field in ps
								session.Delete(persistedWv);
							}
						}
						else
						{
							string hchEx = string.Format("Workflow engine error (WorkflowValueDictionary.Finalize): Could not update workflow value {0} for workflow ID {1}: value not found", entry.Key, _w.Workflowid);
							_log.Error(hchEx);
						}
					}
					else
					{
						// create new field in ps
						if (entry.Value != null)
						{
							// A new entry needs a type code; a null entry under a new key is
							// skipped and gets no row.
							if (string.IsNullOrEmpty(entry.Value.FieldType))
							{
								string hchEx = string.Format("Workflow engine error (WorkflowValueDictionary.Finalize): Cannot store field with differing field name in dictionary and database! Details: workflow value {0} for workflow ID {1}", entry.Key, _w.Workflowid);
								_log.Warn(hchEx);
								continue;
							}

							string[] tmp1 = { "B", "C", "D", "N", "S" };
							string[] tmp2 = { entry.Value.FieldType.ToUpper() };
							// Except removes the type code from the five valid ones, so the count
							// drops only for a valid code: "x" leaves 5 of 5 and is rejected,
							// while "n" becomes "N" and leaves 4.
							if (tmp1.Except(tmp2).Count() == tmp1.Count())
							{
								string hchEx = string.Format("Workflow engine error (WorkflowValueDictionary.Finalize): Invalid field data type {2}. Details: workflow value {0} for workflow ID {1}",
									entry.Key, _w.Workflowid, entry.Value.FieldType);
								_log.Warn(hchEx);
								continue;
							}

							Workflowvalue hchWv = new Workflowvalue()
							{
								Workflow = hchWorkflow,
								Itemdatatype = entry.Value.FieldType.ToUpper(),
								Itemkey = entry.Key.ToUpper()
							};

							// The return value is not needed because the new row is saved either
							// way.
							UpdateWorkflowvalueFromProperty(hchWv, entry.Value);
							session.Save(hchWv);
							entry.Value.Dirty = true;
						}
					}
				}

				// Keys present at load but absent from the cache were removed by the caller, e.g.
				// through Remove("amount") or Clear(), and every row for such a key is deleted.
				foreach (var entry in _originalDictionary)
				{
					if (!_cacheDictionary.ContainsKey(entry.Key.ToUpper()))
					{
						// delete field in db, every row whose key differs only by case
						foreach (Workflowvalue persistedWv in session.CreateCriteria<Workflowvalue>()
						 .Add(Restrictions.Eq("Workflow", hchWorkflow))
						 .Add(Restrictions.Eq("Itemkey", entry.Key).IgnoreCase())
						 .List<Workflowvalue>())
						{
							session.Delete(persistedWv);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Changes already applied to the session before the exception are not undone here.
				string hchEx = string.Format("Workflow engine error (WorkflowValueDictionary.Finalize): Unhandled exception while updating workflow values for workflow ID {0}", _w.Workflowid);
				_log.Error(hchEx, ex);
			}
		}

		/// <param name="wv">Object to write values to</param>
		/// <param name="objProp">Object to read values from</param>
		/// <returns>True if the destination object has changed.</returns>
		private bool UpdateWorkflowvalueFromProperty(Workflowvalue wv, dvObjectProperty objProp)
		{
			bool isDirty = false;

			switch (wv.Itemdatatype.ToUpper())
			{
				case "B":
					if (wv.Itemvaluebool != objProp.FieldValueBool)
					{
						isDirty = true;
						wv.Itemvaluebool = objProp.FieldValueBool;
					}
					break;
				case "C":
					if (wv.Itemvaluecurrency != objProp.FieldValueCurrency)
					{
						isDirty = true;
						wv.Itemvaluecurrency = objProp.FieldValueCurrency;
					}
					break;
				case "D":
					if (wv.Itemvaluedatetime.HasValue != objProp.FieldValueDateTime.HasValue ||
						(wv.Itemvaluedatetime.HasValue && wv.Itemvaluedatetime.Value != objProp.FieldValueDateTime.Value))
					{
						isDirty = true;
						wv.Itemvaluedatetime = objProp.FieldValueDateTime;
					}
					break;
				case "N":
					if (wv.Itemvaluenumeric != objProp.FieldValueNumeric)
					{
						isDirty = true;
						wv.Itemvaluenumeric = objProp.FieldValueNumeric;
					}
					break;
				case "S":
					if (wv.Itemvaluestring != objProp.FieldValueString)
					{
						isDirty = true;
						wv.Itemvaluestring = objProp.FieldValueString;
					}
					break;
			}
			return isDirty;
		}

		#region IDictionary<string, Object> implementation

		public void Add(string key, dvObjectProperty value)
		{
			// Throws when the upper-cased key already exists, so "Amount" and "AMOUNT" collide.
			_cacheDictionary.Add(key.ToUpper(), value);
		}

		public bool ContainsKey(string key)
		{
			return _cacheDictionary.ContainsKey(key.ToUpper());
		}

		public ICollection<string> Keys
		{
			// Keys come back upper-cased however they were added.
			get { return _cacheDictionary.Keys; }
		}

		public bool Remove(string key)
		{
			return _cacheDictionary.Remove(key.ToUpper());
		}

		public bool TryGetValue(string key, out dvObjectProperty value)
		{
			return _cacheDictionary.TryGetValue(key.ToUpper(), out value);
		}

		public ICollection<dvObjectProperty> Values
		{
			get { return _cacheDictionary.Values; }
		}

		public dvObjectProperty this[string key]
		{
			get
			{
				return _cacheDictionary[key.ToUpper()];
			}
			set
			{
				_cacheDictionary[key.ToUpper()] = value;
			}
		}

		public void Add(KeyValuePair<string, dvObjectProperty> item)
		{
			_cacheDictionary.Add(item.Key.ToUpper(), item.Value);
		}

		public void Clear()
		{
			// Emptying the cache makes Finalize delete every row loaded by Init.
			_cacheDictionary.Clear();
		}

		public bool Contains(KeyValuePair<string, dvObjectProperty> item)
		{
			// Matches on the key alone; the value in the pair is not compared.
			return _cacheDictionary.ContainsKey(item.Key.ToUpper());
		}

		public void CopyTo(KeyValuePair<string, dvObjectProperty>[] array, int arrayIndex)
		{
			_cacheDictionary.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return _cacheDictionary.Count; }
		}

		public bool IsReadOnly
		{
			get { return _cacheDictionary.IsReadOnly; }
		}

		public bool Remove(KeyValuePair<string, dvObjectProperty> item)
		{
			// Removes by key even when the stored value differs from the pair's value.
			return _cacheDictionary.Remove(item.Key.ToUpper());
		}

		public System.Collections.Generic.IEnumerator<KeyValuePair<string, dvObjectProperty>> GetEnumerator()
		{
			return _cacheDictionary.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _cacheDictionary.GetEnumerator();
		}

		#endregion
	}
}
