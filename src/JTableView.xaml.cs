/*
 * Builds one table editor per reporter table for the current unit from a single data load. It
 * registers each setting with a view model that drives selection, then loads a data comparer over
 * the same distinct table names. Split tables (IsGJCF) become a JTableSpliter holding one JTable
 * per stored row, and each row carries its own fund-source fields. ShowDataChangeInfo and
 * ShowNextMark move the selection by sign or to the next marked cell, and rely on the view model's
 * Items and JTables() staying in the same order. VaildateJTableDataLogic checks the split-table
 * rows of a data set and a special-reporter rule, showing a message and returning false at the
 * first failed check.
 */
namespace Beldevo.Year_2021_Rep.JTableLib
{
	using Beldevo.Year_2021_Rep.DataAccess;
	using Beldevo.Year_2021_Rep.DataAccess.JTable;
	using Beldevo.Year_2021_Rep.JTableLib.Common;
	using Beldevo.Year_2021_Rep.JTableLibCollection.Enum;
	using Beldevo.Year_2021_Rep.JTableLibUnity;
	using Beldevo.Year_2021_Rep.JTableLibUnity.Entity;
	using Beldevo.Year_2021_Rep.JTableLibUnity.Model;
	using Beldevo.Year_2021_Rep.Model;
	using Beldevo.Year_2021_Rep.Unity;
	using GemBox.Spreadsheet;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;

	public partial class JTableView : UserControl
	{
		private readonly JTableViewModel viewModel;

		/// <summary>
		/// Used only by VaildateJTableDataLogic, to find which reporter the current unit's setting
		/// belongs to.
		/// </summary>
		private readonly ReporterConnection connection = new ReporterConnection();

		/// <summary>
		/// Created with the control and filled by ReLoadDataComparer, which the constructor calls
		/// as its last step.
		/// </summary>
		public JTableDataComparer JTableDataComparer { get; } = new JTableDataComparer();

		/// <summary>
		/// Shows the current unit's stored data: a JTable for each table of the reporter settings,
		/// or for a split table a JTableSpliter with a JTable for each stored fund source.
		/// </summary>
		public JTableView()
		{
			this.InitializeComponent();
			// The view model takes JTablePanel, which exists only once InitializeComponent has
			// loaded the XAML, so this order must stay.
			this.viewModel = new JTableViewModel(this.JTablePanel);
			var unit = JTableContext.Instance.Setting;
			var tables = JTableContext.Instance.ReporterSetting.Tables;
			// One query fetches every needed table; Distinct keeps a name from being requested
			// twice when several reporter tables share a DataTableName, and each loop pass then
			// picks its own table from the result by name.
			DataSet data = DALResolver.Instance.Resolve<IDALJTable>().SelectUnitData(unit.DWDM, tables.Select(iterator => iterator.DataTableName).Distinct());
			foreach (var table in tables)
			{
				var setting = NewSetting(unit, table.Sign, table.DataTableName);
				DataTable rows = data.Tables[table.DataTableName];
				UIElement control;
				if (table.IsGJCF)
				{
					// These two values go on the splitter's own setting; each per-source setting
					// below instead takes zxxcfxxlb and gjcf from its stored row.
					setting.zxxcfxxlb = (short)unit.XXLBDM;
					setting.gjcf = 1;
					var jtables = new List<JTable>();
					foreach (DataRow row in rows.Rows)
					{
						var source = NewSetting(unit, table.Sign, table.DataTableName);
						source.zxxcfxxlb = row.Get<short>("zxxcfxxlb");
						source.gjcf = row.Get<short>("gjcf");
						source.Reserved = row.Get<int>("reserved");
						source.SourceDQDM = row.Get<string>("sourcedqdm");
						source.SourceLSGXDM = row.Get<short>("sourcelsgxdm");
						// Clone copies the columns without rows and ImportRow adds this one row
						// with its values, so three stored rows give three JTables of one row
						// each.
						var sourceRows = rows.Clone();
						sourceRows.ImportRow(row);
						jtables.Add(NewJTable(source, sourceRows));
					}
					// With no fund source stored yet, one empty table is shown to fill in.
					if (jtables.Count == 0)
					{
						jtables.Add(NewJTable(setting, rows));
					}
					control = new JTableSpliter(setting, jtables);
				}
				else
				{
					control = NewJTable(setting, rows);
				}
				// Items and JTables() grow in the same step, so position i in one matches position
				// i in the other; ShowNextMark indexes the controls by a position found in Items.
				this.viewModel.Items.Add(setting);
				this.viewModel.JTables().Add(control);
			}
			// FirstOrDefault leaves the selection null when the reporter setting has no tables.
			this.viewModel.SelectedSettingItem = this.viewModel.Items.FirstOrDefault();
			this.ReLoadDataComparer();
		}

		/// <summary>
		/// Copies the unit's identity fields into a fresh setting and uses the sign as both Sign
		/// and Name; the split-table fields stay at their defaults for the caller to set.
		/// </summary>
		private static JTableSetting NewSetting(JTableSetting unit, string sign, string dataTableName)
		{
			return new JTableSetting
			{
				Sign = sign,
				Name = sign,
				DataTableName = dataTableName,
				DWDM = unit.DWDM,
				DWMC = unit.DWMC,
				DQDM = unit.DQDM,
				DQMC = unit.DQMC,
				LSGXDM = unit.LSGXDM,
				XXLBDM = unit.XXLBDM,
				CXFLDM = unit.CXFLDM,
				JGS = unit.JGS,
				LSGX = unit.LSGX,
				XXLB = unit.XXLB,
				BZSM = unit.BZSM,
				ReadOnly = unit.ReadOnly
			};
		}

		private static JTable NewJTable(JTableSetting setting, DataTable rows)
		{
			var jtable = new JTable();
			jtable.Init(setting);
			// Stored rows are shown as they are; with none, the parameterless ShowData is used
			// instead.
			if (rows.Rows.Count > 0)
			{
				jtable.ShowData(rows);
			}
			else
			{
				jtable.ShowData();
			}
			return jtable;
		}

		/// <summary>
		/// Selects the first top-level entry whose sign, or one of whose split sub-settings' signs,
		/// matches JBDM ignoring case, and does nothing for a null tip. For a splitter, the switch
		/// passes the splitter's own zxxcfxxlb, gjcf and Reserved.
		/// </summary>
		public void ShowDataChangeInfo(jblrdbvalidtip jblrdbvalidtip)
		{
			if (jblrdbvalidtip == null)
			{
				return;
			}
			var jtables = this.viewModel.JTables();
			for (int i = 0; i < jtables.Count; i++)
			{
				if (jtables[i] is JTable)
				{
					var jtable = jtables[i] as JTable;
					if (string.Compare(jtable.Setting.Sign, jblrdbvalidtip.JBDM, true) == 0)
					{
						this.viewModel.SelectedSettingItem = jtable.Setting;
						break;
					}
				}
				else if (jtables[i] is JTableSpliter)
				{
					var jspliter = jtables[i] as JTableSpliter;
					if (jspliter.Settings.Exists(item => string.Compare(item.Sign, jblrdbvalidtip.JBDM, true) == 0))
					{
						this.viewModel.SelectedSettingItem = jspliter.Setting;
						jspliter.Switch(jblrdbvalidtip.JBDM, jspliter.Setting.zxxcfxxlb, jspliter.Setting.gjcf, (short)jspliter.Setting.Reserved);
						break;
					}
				}
			}
		}

		public void ReLoadDataComparer()
		{
			// Loads with the unit setting and the same distinct table names that the constructor
			// queried.
			if (this.JTableDataComparer != null)
			{
				var tableNames = JTableContext.Instance.ReporterSetting
					.Tables.Select(iterator => iterator.DataTableName)
					.Distinct().ToArray();
				this.JTableDataComparer.Load(JTableContext.Instance.Setting, tableNames);
			}
		}

		/// <summary>
		/// Looks for the next marked cell in this order: the rest of the selected table, then later
		/// sub-tables of a selected splitter, then later top-level entries, and then a wrap-around
		/// from the first. Each candidate gets ResetActiveCell first, so its search starts at its
		/// beginning.
		/// </summary>
		public void ShowNextMark()
		{
			var jtable = this.viewModel.SelectedJTable;
			bool isvaild = jtable.ShowNextMarkCell();
			if (!isvaild)
			{
				var jtableBase = this.viewModel.SelectedJTableBase;
				if(jtableBase is JTableSpliter)
				{
					var items = (jtableBase as JTableSpliter).AchieveJTables();
					// With sub-tables A, B and C and B selected, the index is 1, so only C is
					// searched here; an index of -1 would start the search at A.
					var index = items.IndexOf(this.viewModel.SelectedJTable);
					for (int i=index+1;i<items.Count;i++)
					{
						var jt = items[i];
						jt.ResetActiveCell();
						isvaild = jt.ShowNextMarkCell();
						if (isvaild)
						{
							(this.viewModel.SelectedJTableBase as JTableSpliter).Switch(jt.Setting);
							break;
						}
					}
					// Inside a splitter a hit only switches sub-tables, because the splitter's
					// setting is already selected.
					if (isvaild)
					{
						return;
					}
				}
				var setting = this.viewModel.SelectedJTableBase.Setting;
				// This is the selected top-level entry's position in Items, and it serves as an
				// index into controls because both lists are appended together.
				var selectedIndex = this.viewModel.Items.IndexOf(setting);
				UIElementCollection controls = this.viewModel.JTables();
				// With four entries and entry 1 selected, this loop tries 2 and 3, and the
				// wrap-around loop below then tries 0 and 1.
				for (int i = selectedIndex + 1; !isvaild && i < this.viewModel.Items.Count; i++)
				{
					var item = controls[i];
					if (item is JTable)
					{
						(item as JTable).ResetActiveCell();
						isvaild = (item as JTable).ShowNextMarkCell();
						if (isvaild)
						{
							this.viewModel.SelectedSettingItem = (item as JTable).Setting;
							break;
						}
					}
					else if (item is JTableSpliter)
					{
						var subTables = (item as JTableSpliter).AchieveJTables();
						// A splitter other than the selected one is searched from its first
						// sub-table.
						for(int j=0;j<subTables.Count;j++)
						{
							var jt = subTables[j];
							jt.ResetActiveCell();
							isvaild = jt.ShowNextMarkCell();
							if (isvaild)
							{
								this.viewModel.SelectedSettingItem = (item as JTableSpliter).Setting;
								(item as JTableSpliter).Switch(jt.Setting);
								break;
							}
						}
					}
				}
				// This wraps around from the first table, and it includes selectedIndex, so the current
				// table is searched again from its start after ResetActiveCell. If no table has a
				// marked cell, the selection stays unchanged.
				for (int i = 0; !isvaild&&i <= selectedIndex; i++)
				{
					var item = controls[i];
					if (item is JTable)
					{
						(item as JTable).ResetActiveCell();
						isvaild = (item as JTable).ShowNextMarkCell();
						if (isvaild)
						{
							this.viewModel.SelectedSettingItem = (item as JTable).Setting;
							break;
						}
					}
					else if (item is JTableSpliter)
					{
						var subTables = (item as JTableSpliter).AchieveJTables();
						for (int j = 0; j < subTables.Count; j++)
						{
							var jt = subTables[j];
							jt.ResetActiveCell();
							isvaild = jt.ShowNextMarkCell();
							if (isvaild)
							{
								this.viewModel.SelectedSettingItem = (item as JTableSpliter).Setting;
								(item as JTableSpliter).Switch(jt.Setting);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks rows of every split table present in ds, keyed by school type code, source region
		/// and source department; the first failing check shows a message and returns false, and
		/// true means every check passed.
		/// </summary>
		public bool VaildateJTableDataLogic(DataSet ds)
		{
			List<GenericKV<short, string, short, string>> kvs =
						new List<GenericKV<short, string, short, string>>();
			var gjcfs = JTableContext.Instance.ReporterSetting.Tables.FindAll(itor => itor.IsGJCF);
			// A working copy of the view model's types: each type that finds a pair is removed,
			// and the types still left are listed in the message.
			var gjcfTypes = this.viewModel.GJCFXXLBS.ToList();
			foreach (var gjcfItem in gjcfs)
			{
				if (ds.Tables.Contains(gjcfItem.DataTableName))
				{
					for (int i = 0; i < ds.Tables[gjcfItem.DataTableName].Rows.Count; i++)
					{
						var row = ds.Tables[gjcfItem.DataTableName].Rows[i];
						var xxlbdm = row.Get<Int16>("zxxcfxxlb");
						var sourcedqdm = row.Get<string>("sourcedqdm");
						var sourcelsgxd = row.Get<Int16>("sourcelsgxdm");
						if (this.viewModel.GJCFXXLBS.Contains(xxlbdm))
						{
							// A matching key from a different split table pairs with this row, and
							// both drop out. If type 5, region A and department 1 appear in two
							// tables they cancel; if they appear in one table only, the entry
							// stays and the check fails. A repeat within the same table adds a
							// second entry.
							var value = kvs.Find(itor => itor.Key1 == xxlbdm &&
									itor.Key2 == sourcedqdm &&
									itor.Key3 == sourcelsgxd &&
									itor.Key4 != gjcfItem.Sign);
							if (value == null)
							{
								kvs.Add(new GenericKV<short, string, short, string>(xxlbdm, sourcedqdm, sourcelsgxd, gjcfItem.Sign));
							}
							else
							{
								kvs.Remove(value);
								gjcfTypes.Remove(xxlbdm);
							}
						}
					}
				}
			}
			if (kvs.Count > 0)
			{
				StringBuilder builder = new StringBuilder();
				foreach (var kv in gjcfTypes)
				{
					builder.AppendFormat("\"非同级拆分学校类别代码:{0}\"缺少必须拆分\n", kv);
				}
				MessageBox.Show(builder.ToString());
				return false;
			}
			kvs.Clear();

			// The same pairing runs again over all rows, whatever their type, and any entry left
			// unpaired is reported by its region and department.
			foreach (var gjcfItem in gjcfs)
			{
				if (ds.Tables.Contains(gjcfItem.DataTableName))
				{
					for (int i = 0; i < ds.Tables[gjcfItem.DataTableName].Rows.Count; i++)
					{
						var row = ds.Tables[gjcfItem.DataTableName].Rows[i];
						var xxlbdm = row.Get<Int16>("zxxcfxxlb");
						var sourcedqdm = row.Get<string>("sourcedqdm");
						var sourcelsgxd = row.Get<Int16>("sourcelsgxdm");
						var value = kvs.Find(itor => itor.Key1 == xxlbdm &&
														itor.Key2 == sourcedqdm &&
														itor.Key3 == sourcelsgxd &&
														itor.Key4 != gjcfItem.Sign);
						if (value == null)
						{
							kvs.Add(new GenericKV<short, string, short, string>(xxlbdm, sourcedqdm, sourcelsgxd, gjcfItem.Sign));
						}
						else
						{
							kvs.Remove(value);
						}
					}
				}
			}
			if (kvs.Count > 0)
			{
				StringBuilder builder = new StringBuilder();
				foreach (var kv in kvs)
				{
					builder.AppendFormat("\"资金来源地区:{0},资金来源部门:{1}\"缺少对应的非同级拆分\n", kv.Key2, kv.Key3);
				}
				MessageBox.Show(builder.ToString());
				return false;
			}
			kvs.Clear();

			// Mode 1 collects the region and department pairs of rows whose type is in
			// xxlbdmNeedCF; every row of any other type must then match one of these pairs. Mode 2
			// runs the same check with the two type groups swapped, and other modes skip it.
			if (JTableContext.Instance.DataState.ZXXCFMode == 1)
			{
				List<GenericKV<string, short>> kv1s = new List<GenericKV<string, short>>();
				foreach (var gjcfItem in gjcfs)
				{
					if (ds.Tables.Contains(gjcfItem.DataTableName))
					{
						for (int i = 0; i < ds.Tables[gjcfItem.DataTableName].Rows.Count; i++)
						{
							var row = ds.Tables[gjcfItem.DataTableName].Rows[i];
							var xxlbdm = row.Get<Int16>("zxxcfxxlb");
							var sourcedqdm = row.Get<string>("sourcedqdm");
							var sourcelsgxd = row.Get<Int16>("sourcelsgxdm");
							if (JTableZXXCFHelper.xxlbdmNeedCF.Contains(xxlbdm))
							{
								var value = kv1s.Exists(itor => itor.Key1 == sourcedqdm && itor.Key2 == sourcelsgxd);
								if (!value)
								{
									kv1s.Add(new GenericKV<string, short>(sourcedqdm, sourcelsgxd));
								}
							}
						}
					}
				}
				foreach (var gjcfItem in gjcfs)
				{
					if (ds.Tables.Contains(gjcfItem.DataTableName))
					{
						for (int i = 0; i < ds.Tables[gjcfItem.DataTableName].Rows.Count; i++)
						{
							var row = ds.Tables[gjcfItem.DataTableName].Rows[i];
							var xxlbdm = row.Get<Int16>("zxxcfxxlb");
							var sourcedqdm = row.Get<string>("sourcedqdm");
							var sourcelsgxd = row.Get<Int16>("sourcelsgxdm");
							if (!JTableZXXCFHelper.xxlbdmNeedCF.Contains(xxlbdm))
							{
								var value = kv1s.Exists(itor => itor.Key1 == sourcedqdm && itor.Key2 == sourcelsgxd);
								if (!value)
								{
									MessageBox.Show(string.Format("\"非同级拆分学校类别代码:{0},资金来源地区:{1},资金来源部门:{2}\"缺少对应的非同级拆分\n", xxlbdm, sourcedqdm, sourcelsgxd));
									return false;
								}
							}
						}
					}
				}
			}
			else if (JTableContext.Instance.DataState.ZXXCFMode == 2)
			{
				List<GenericKV<string, short>> kv2s = new List<GenericKV<string, short>>();
				foreach (var gjcfItem in gjcfs)
				{
					if (ds.Tables.Contains(gjcfItem.DataTableName))
					{
						for (int i = 0; i < ds.Tables[gjcfItem.DataTableName].Rows.Count; i++)
						{
							var row = ds.Tables[gjcfItem.DataTableName].Rows[i];
							var xxlbdm = row.Get<Int16>("zxxcfxxlb");
							var sourcedqdm = row.Get<string>("sourcedqdm");
							var sourcelsgxd = row.Get<Int16>("sourcelsgxdm");
							if (!JTableZXXCFHelper.xxlbdmNeedCF.Contains(xxlbdm))
							{
								var value = kv2s.Exists(itor => itor.Key1 == sourcedqdm && itor.Key2 == sourcelsgxd);
								if (!value)
								{
									kv2s.Add(new GenericKV<string, short>(sourcedqdm, sourcelsgxd));
								}
							}
						}
					}
				}
				foreach (var gjcfItem in gjcfs)
				{
					if (ds.Tables.Contains(gjcfItem.DataTableName))
					{
						for (int i = 0; i < ds.Tables[gjcfItem.DataTableName].Rows.Count; i++)
						{
							var row = ds.Tables[gjcfItem.DataTableName].Rows[i];
							var xxlbdm = row.Get<Int16>("zxxcfxxlb");
							var sourcedqdm = row.Get<string>("sourcedqdm");
							var sourcelsgxd = row.Get<Int16>("sourcelsgxdm");
							if (JTableZXXCFHelper.xxlbdmNeedCF.Contains(xxlbdm))
							{
								var value = kv2s.Exists(itor => itor.Key1 == sourcedqdm && itor.Key2 == sourcelsgxd);
								if (!value)
								{
									MessageBox.Show(string.Format("\"非同级拆分学校类别代码:{0},资金来源地区:{1},资金来源部门:{2}\"缺少对应的非同级拆分\n", xxlbdm, sourcedqdm, sourcelsgxd));
									return false;
								}
							}
						}
					}
				}
			}

			//专项检查
			var zx = this.connection.CheckReporter(JTableContext.Instance.Setting);
			// Applies only to the Special1_9 reporter and reads the first row of table j1_2, so
			// that table needs at least one row here.
			if (zx == Reporters.Special1_9)
			{
				double value = ds.Tables["j1_2"].Rows[0].Get<double>("j_bnsr_zyybggkxjsjf");
				if (value > 0)
				{
					var jtbs= this.viewModel.JTableFindAll(itor => itor is JTableSpliter && viewModel.GJCFXXLBS.Contains(itor.Setting.zxxcfxxlb));
					for (int i=0;i< jtbs.Count;i++)
					{
						var jtb = jtbs[i] as JTableSpliter;
						// The department code is tested as decimal text, so 101 counts as a
						// starting 1 and 201 does not; each matching splitter needs at least one
						// such sub-setting.
						var hasCentralSource = jtb.Settings.Exists(it => it.SourceLSGXDM.ToString().StartsWith("1"));
						if (!hasCentralSource)
						{
							MessageBox.Show("收入表填报了中央非同级一般公共预算科学技术经费数据，未填报资金来源部门为中央的非同级表，请修改!");
							return false;
						}
					}
				}
			}

			// Reached only when no check above has returned false.
			return true;
		}
	}
}
