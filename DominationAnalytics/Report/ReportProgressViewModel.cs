/*
 * Runs a report generator's requests and exposes their progress to bindings, with one cancellation
 * source shared by the Cancel command and both requests. Cancelling from the UI or from a caller's
 * token signals whichever request is running. The source is never reset, so after one cancel every
 * later request gets an already-cancelled token.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using vi.Annotations;
using WpfCustomControlLibrary;

namespace DominationAnalytics.Report
{
	// view-model для работы с воркером построения отчета
	internal class ReportProgressViewModel : NotifyObject
	{
		private readonly IReportGenerator _generator;
		private int _progress;
		
		public int Progress
		{
			get { return _progress; }
			private set { RaisePropertyChanged(ref _progress, value, nameof(Progress)); }
		}
		public RelayCommand CancelCommand { get; }

		private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();

		public ReportProgressViewModel([NotNull] IReportGenerator generator)
		{
			_generator = generator ?? throw new ArgumentNullException(nameof(generator));
			// Can-execute turns false once cancellation is requested, so the command is offered
			// only until the first cancel.
			CancelCommand = new RelayCommand(_tokenSource.Cancel, () => !_tokenSource.IsCancellationRequested);
		}

		public async Task<ReadOnlyCollection<ReportEvent>> RunAsync(CancellationToken cancellationToken)
		{
			// Disposing this registration at the end of the request unlinks the caller's token, so
			// cancelling it later no longer cancels this source.
			using (cancellationToken.Register(_tokenSource.Cancel))
			{
				// Progress<int> posts OnProgress to the synchronization context captured here.
				var progress = new Progress<int>(OnProgress);
				return await _generator.RequestEventsAsync(progress, _tokenSource.Token);
			}
		}

		[SuppressMessage("ReSharper", "UnusedMethodReturnValue.Global")]
		public async Task<Dictionary<VideoInputAndAnalyticDataSource, List<HourCount>>> GetEventsCountersAsync(CancellationToken cancellationToken)
		{
			using (cancellationToken.Register(_tokenSource.Cancel))
			{
				return await _generator.RequestCountersAsync(_tokenSource.Token);
			}
		}

		private void OnProgress(int value)
		{
			Progress = value;
		}
	}
}
