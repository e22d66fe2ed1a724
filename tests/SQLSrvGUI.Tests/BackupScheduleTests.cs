/*
 * Builds each kind of job schedule through the FormSch dialog on page 3 of the backup wizard. It
 * checks the freq_* fields, the start and end values and the description text the dialog produces.
 * It then finishes the wizard and reads msdb..sysjobschedules from StubServer to confirm the same
 * values were stored, one row per schedule in creation order. A second test checks that a weekly
 * schedule with no weekday is refused and nothing is added. Small helpers choose the recurring
 * kind, set a picker's time of day while keeping its date, and gather the six freq_* values in the
 * order the msdb query lists them.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SQLSrvGUI.Tests
{
	/// <summary>
	/// FormSch's freq_* values for each kind of schedule (as msdb's sp_add_jobschedule documents
	/// them), and the same values in msdb once the wizard has added the job.
	/// </summary>
	public class BackupScheduleTests : IClassFixture<StubServer>
	{
		private static T C<T>(FormSch f, string name)
		{
			return Ui.Get<T>(f, name);
		}

		private static void Recurring(FormSch f, int kind)
		{
			// Index 0 of cbScheduleType is the recurring kind; the tests below use 1 for once, 2
			// for agent start and 3 for CPU idle. cbRecType 0, 1 and 2 choose daily, weekly and
			// monthly.
			C<ComboBox>(f, "cbScheduleType").SelectedIndex = 0;
			C<ComboBox>(f, "cbRecType").SelectedIndex = kind;
		}

		private static void Time(FormSch f, string picker, int h, int m, int s)
		{
			DateTimePicker p = C<DateTimePicker>(f, picker);
			// Only the time of day changes; the picker's date stays as it was.
			p.Value = p.Value.Date + new TimeSpan(h, m, s);
		}

		/// <summary>freq_type, freq_interval, freq_subday_type, freq_subday_interval, freq_relative_interval, freq_recurrence_factor.</summary>
		private static int[] Freq(BakDetail.ScheduleSet s)
		{
			return new[] { s.freq_type, s.freq_interval, s.freq_subday_type, s.freq_subday_interval, s.freq_relative_interval, s.freq_recurrence_factor };
		}

		private static string T(int h, int m, int s)
		{
			// The long time pattern of the current culture is used, so the expected text follows
			// the culture the test runs under, whatever its format.
			return new DateTime(2000, 1, 1, h, m, s).ToString("T");
		}

		[Fact]
		public void EachKindOfSchedule()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				// Tomorrow's date serves as every schedule's start date and appears in the
				// expected descriptions.
				DateTime start = DateTime.Today.AddDays(1);
				BakDetail.ScheduleSet[] made = null;
				FormBackup fb = BackupTests.WizardToSummary(main, (f, page) =>
				{
					if (page != 3)
						return;
					Ui.Get<RadioButton>(f, "radioButtonSchedule").PerformClick();
					// add sets the start date first and then runs fill inside AddSchedule,
					// returning the ScheduleSet the dialog produced.
					Func<Action<FormSch>, BakDetail.ScheduleSet> add = fill => BackupTests.AddSchedule(f, s =>
					{
						C<DateTimePicker>(s, "dateTimePickerStartDate").Value = start;
						fill(s);
					});

					// Once, at a date and time.
					BakDetail.ScheduleSet once = add(s =>
					{
						C<ComboBox>(s, "cbScheduleType").SelectedIndex = 1;
						C<DateTimePicker>(s, "dateTimePickerOnceDate").Value = new DateTime(2031, 5, 6);
						Time(s, "dateTimePickerOnceTime", 7, 8, 9);
					});
					// freq_type 1 is a one-time schedule; its date and time come from the once
					// pickers, not from start.
					Assert.Equal(new[] { 1, 0, 0, 0, 0, 0 }, Freq(once));
					Assert.Equal(new DateTime(2031, 5, 6), once.active_start_date.Date);
					Assert.Equal(new TimeSpan(7, 8, 9), once.active_start_time.TimeOfDay);
					Assert.Equal("在 2031年5月6日 的 " + T(7, 8, 9) + " 进行一次备份", once.strDesc);

					// Every 2 days, once a day at 01:30 (freq_subday_type 0: msdb takes it as 1, "at the given time").
					BakDetail.ScheduleSet daily = add(s =>
					{
						Recurring(s, 0);
						C<NumericUpDown>(s, "UpDownDay").Value = 2;
						Time(s, "dateTimePickerRunAt", 1, 30, 0);
					});
					Assert.Equal(new[] { 4, 2, 0, 1, 0, 0 }, Freq(daily));
					Assert.Equal(new TimeSpan(1, 30, 0), daily.active_start_time.TimeOfDay);
					Assert.Equal(new TimeSpan(23, 59, 59), daily.active_end_time.TimeOfDay);
					Assert.Equal(start, daily.active_start_date.Date);
					Assert.False(daily.bHasEndDate);
					Assert.Equal("从" + start.ToString("yyyy年M月d日") + "开始每2天在" + T(1, 30, 0) + "运行", daily.strDesc);

					// Daily, every 3 hours from 08:00 to 18:00.
					BakDetail.ScheduleSet hours = add(s =>
					{
						Recurring(s, 0);
						C<RadioButton>(s, "radioTimesADay").PerformClick();
						C<NumericUpDown>(s, "UpDownIntervalInDay").Value = 3;
						Time(s, "dateTimePickerStart", 8, 0, 0);
						Time(s, "dateTimePickerEnd", 18, 0, 0);
					});
					// freq_subday_type 8 means an interval in hours, and 4 below means minutes.
					// freq_interval 1 makes the schedule run every day.
					Assert.Equal(new[] { 4, 1, 8, 3, 0, 0 }, Freq(hours));
					Assert.Equal(new TimeSpan(8, 0, 0), hours.active_start_time.TimeOfDay);
					Assert.Equal(new TimeSpan(18, 0, 0), hours.active_end_time.TimeOfDay);

					// Daily, every 15 minutes.
					BakDetail.ScheduleSet minutes = add(s =>
					{
						Recurring(s, 0);
						C<RadioButton>(s, "radioTimesADay").PerformClick();
						C<ComboBox>(s, "cbIntervInDayUnit").SelectedIndex = 1;
						C<NumericUpDown>(s, "UpDownIntervalInDay").Value = 15;
					});
					Assert.Equal(new[] { 4, 1, 4, 15, 0, 0 }, Freq(minutes));

					// Every 2 weeks on Monday, Wednesday and Friday: the day mask 2 + 8 + 32, with an end date.
					BakDetail.ScheduleSet weekly = add(s =>
					{
						Recurring(s, 1);
						C<CheckBox>(s, "chkTues").Checked = false;
						C<CheckBox>(s, "chkThur").Checked = false;
						C<NumericUpDown>(s, "UpDownWeek").Value = 2;
						C<CheckBox>(s, "checkBoxNoEndDay").Checked = false;
						C<DateTimePicker>(s, "dateTimePickerEndDate").Value = new DateTime(2032, 1, 31);
					});
					// freq_type 8 is weekly, and freq_interval is the day mask. With Tuesday and
					// Thursday cleared, Monday 2 + Wednesday 8 + Friday 32 = 42, which shows the
					// dialog starts with only Monday to Friday ticked. The recurrence factor 2 is
					// the week count.
					Assert.Equal(new[] { 8, 42, 0, 1, 0, 2 }, Freq(weekly));
					Assert.True(weekly.bHasEndDate);
					Assert.Equal(new DateTime(2032, 1, 31), weekly.active_end_date.Date);
					Assert.Equal("从" + start.ToString("yyyy年M月d日") + "到2032年1月31日每2周的星期一,星期三,星期五在" + T(0, 0, 0) + "运行", weekly.strDesc);

					// Monthly on the 15th, every 2 months.
					BakDetail.ScheduleSet monthly = add(s =>
					{
						Recurring(s, 2);
						C<NumericUpDown>(s, "UpDownDayOfMonthInterv").Value = 15;
						C<NumericUpDown>(s, "UpDownMonth1").Value = 2;
					});
					// freq_type 16 is monthly on a fixed day: the interval 15 is the day of the
					// month and the factor 2 is the month count.
					Assert.Equal(new[] { 16, 15, 0, 1, 0, 2 }, Freq(monthly));
					Assert.Contains("每2个月的15号", monthly.strDesc);

					// Monthly on the last Saturday, every 3 months: weekday 1 (Sunday) to 7, week as a flag 1 2 4 8 16.
					BakDetail.ScheduleSet relative = add(s =>
					{
						Recurring(s, 2);
						C<RadioButton>(s, "radioWeekDayOfMonth").Checked = true;
						C<ComboBox>(s, "cbWhichWeek").SelectedIndex = 4;
						C<ComboBox>(s, "cbWeekDays").SelectedIndex = 6;
						C<NumericUpDown>(s, "UpDownMonth2").Value = 3;
					});
					// For freq_type 32, weekday combo index 6 gives weekday 7, Saturday. Week
					// combo index 4 gives the flag 16, the last week. The factor 3 is the month
					// count.
					Assert.Equal(new[] { 32, 7, 0, 1, 16, 3 }, Freq(relative));
					Assert.Contains("每3个月的最后一个星期六", relative.strDesc);

					BakDetail.ScheduleSet agent = add(s => C<ComboBox>(s, "cbScheduleType").SelectedIndex = 2);
					// Schedules of type 64 (agent start) and 128 (CPU idle) set no other freq_*
					// value.
					Assert.Equal(new[] { 64, 0, 0, 0, 0, 0 }, Freq(agent));
					Assert.Equal("SQL Server Agent 启动后运行", agent.strDesc);
					BakDetail.ScheduleSet idle = add(s => C<ComboBox>(s, "cbScheduleType").SelectedIndex = 3);
					Assert.Equal(new[] { 128, 0, 0, 0, 0, 0 }, Freq(idle));
					Assert.Equal("CPU空闲时候运行", idle.strDesc);

					made = Ui.Get<BakDetail>(f, "bdDetail").SchSet.Cast<BakDetail.ScheduleSet>().ToArray();
					// The wizard's list shows each schedule's description in the order the
					// schedules were added.
					Assert.Equal(made.Select(m => m.strDesc), Ui.Get<ListBox>(f, "LBSch1").Items.Cast<string>());
				});

				// msdb gets the same values, one schedule each.
				Ui.Click(fb, "btnFinish");
				// Finishing shows exactly one message box, the job-added notice.
				Assert.Equal(new[] { "作业已添加到周期计划中！" }, Ui.Messages);
				DataTable rows = BackupTests.Query(@"select freq_type, freq_interval, freq_subday_type, freq_subday_interval, freq_relative_interval,
 freq_recurrence_factor, active_start_date, active_start_time, active_end_date, active_end_time from msdb..sysjobschedules order by schedule_id");
				Assert.Equal(made.Length, rows.Rows.Count);
				for (int i = 0; i < made.Length; i++)
				{
					BakDetail.ScheduleSet m = made[i];
					// Dates compare as yyyyMMdd integers and times as HHmmss integers, so 01:30:00
					// becomes 13000. A schedule with no end date is expected to be stored with the
					// constant end value written here.
					int[] expected = Freq(m).Concat(new[] { int.Parse(m.active_start_date.ToString("yyyyMMdd")), int.Parse(m.active_start_time.ToString("HHmmss")),
						m.bHasEndDate ? int.Parse(m.active_end_date.ToString("yyyyMMdd")) : 99991231, int.Parse(m.active_end_time.ToString("HHmmss")) }).ToArray();
					// Convert.ToInt32 on every column lets int and bigint columns compare alike.
					Assert.Equal(expected, rows.Rows[i].ItemArray.Select(x => Convert.ToInt32(x)));
				}
			});
		}

		[Fact]
		public void WeeklyWithoutADayAddsNothing()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				BackupTests.WizardToSummary(main, (f, page) =>
				{
					if (page != 3)
						return;
					Ui.Get<RadioButton>(f, "radioButtonSchedule").PerformClick();
					string error = null;
					// AddSchedule returns null here because the dialog is never accepted. OK with
					// no weekday keeps the dialog open and puts the error on chkSun.
					Assert.Null(BackupTests.AddSchedule(f, s =>
					{
						Recurring(s, 1);
						foreach (string day in new[] { "chkSun", "chkMon", "chkTues", "chkWed", "chkThur", "chkFri", "chkSat" })
							C<CheckBox>(s, day).Checked = false;
						Ui.Click(s, "btnOK");
						Assert.True(s.Visible);
						error = C<ErrorProvider>(s, "errorProvider").GetError(C<CheckBox>(s, "chkSun"));
					}));
					Assert.Equal("没有选择周几", error);
					// The refused schedule never reaches the wizard's schedule list.
					Assert.Empty(Ui.Get<ListBox>(f, "LBSch1").Items);
				});
			});
		}
	}
}
