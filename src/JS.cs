/*
 * Wraps Blazor's IJSRuntime so components can call named browser functions through typed methods.
 * Each method forwards its arguments to InvokeVoidAsync under a fixed function name, and most do
 * nothing else. SetChart can recolor the datasets first, and ShowToast turns a TimeSpan into
 * milliseconds plus an autohide flag. ShowLoader counts open loaders across all instances through
 * a static counter, so nested loaders show the overlay once and hide it only when the last handle
 * is disposed. ChartDataSet is the shape sent to setChart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Microsoft.JSInterop;

namespace BRIVATIA.Bend.Admin;

public class JS
{
    /// <summary>
    /// Static, so one count spans every JS instance; it is read and changed only through
    /// Interlocked.
    /// </summary>
    private static int _loadingCount;

    public IJSRuntime JsInterop { get; }

    public JS(IJSRuntime jsInterop)
    {
        JsInterop = jsInterop;
    }

    /// <summary>
    /// With useDefaultColors set, the colors of the caller's own dataset objects are overwritten.
    /// </summary>
    public ValueTask SetChart(
        string id,
        IEnumerable<string> labels,
        IEnumerable<ChartDataSet> datasets,
        bool useDefaultColors = false)
    {
        if (useDefaultColors)
        {
            // Enumerated once, so a lazy sequence hands on the objects recolored here.
            datasets = datasets.ToArray();
            int index = 0;
            // The five colors are cycled by index modulo 5: datasets 0 and 5 both get #007bff, and
            // dataset 4 gets #28a745.
            string[] colors = new string[] { "#007bff", "#dc3545", "#ffc107", "#f012be", "#28a745" };
            foreach (ChartDataSet dataset in datasets)
            {
                // Background and border take the same color, replacing the ChartDataSet defaults.
                dataset.backgroundColor = colors[index % colors.Length];
                dataset.borderColor = colors[index % colors.Length];
                index++;
            }
        }

        // Both sequences are turned into arrays, so the interop layer serializes them as JSON
        // arrays.
        return JsInterop.InvokeVoidAsync("setChart", id, labels.ToArray(), datasets.ToArray());
    }

    public ValueTask ShowToast(string title, string body = null, string icon = null,
        bool fade = true, TimeSpan? autoHideDelay = null, string @class = null)
    {
        // The delay is sent twice, as milliseconds and as an autohide flag. No delay gives 0 and
        // false, 3 seconds gives 3000 and true, and a zero or negative delay gives its millisecond
        // value with false.
        return JsInterop.InvokeVoidAsync("showToast",
            title,
            body,
            icon,
            fade,
            autoHideDelay.HasValue ? autoHideDelay.Value.TotalMilliseconds : 0.0,
            autoHideDelay.HasValue ? autoHideDelay.Value.TotalMilliseconds > 0 : false,
            @class);
    }

    public async Task<IDisposable> ShowLoader()
    {
        // Only the call that moves the count from 0 to 1 shows the overlay; later callers just
        // take a handle. For example, with two nested calls the first shows the overlay and the
        // second skips it. Disposing one handle leaves the count at 1, and disposing the other
        // brings it to 0 and hides the overlay.
        if (Interlocked.Increment(ref _loadingCount) == 1)
        {
            try
            {
                await JsInterop.InvokeVoidAsync("showLoader");
            }
            catch
            {
                // No handle is returned, so the count is given back here.
                Interlocked.Decrement(ref _loadingCount);
                throw;
            }
        }

        // The callback is an async lambda passed as an Action, so Dispose returns once HideLoader
        // has started and does not wait for it to finish.
        return new LoaderDisposable(async () =>
        {
            if (Interlocked.Decrement(ref _loadingCount) == 0)
            {
                await HideLoader();
            }
        });
    }

    /// <summary>
    /// Hides the overlay without touching the count; the handle from ShowLoader calls it when the
    /// count returns to 0.
    /// </summary>
    public ValueTask HideLoader()
    {
        return JsInterop.InvokeVoidAsync("hideLoader");
    }

    public ValueTask LoginSignIN()
    {
        return JsInterop.InvokeVoidAsync("loginSignIN");
    }

    public ValueTask ModalConfirm()
    {
        return JsInterop.InvokeVoidAsync("modalConfirm");
    }

    public ValueTask Click(string selector)
    {
        return JsInterop.InvokeVoidAsync("click", selector);
    }

    public ValueTask InitializeDateRange(string dateRangeId, string selectedIntervalId, string startDate)
    {
        return JsInterop.InvokeVoidAsync("initializeDateRange", dateRangeId, selectedIntervalId, startDate);
    }

    public ValueTask InitializeDateRangeNoTime(string dateRangeId, string selectedIntervalId, string startDate)
    {
        return JsInterop.InvokeVoidAsync("initializeDateRangeNoTime", dateRangeId, selectedIntervalId, startDate);
    }

    public ValueTask InitializeDateRangeNoTimeDateSubtract(string dateRangeId, string selectedIntervalId, string startDate, string endDate)
    {
        return JsInterop.InvokeVoidAsync("initializeDateRangeNoTimeDateSubtract", dateRangeId, selectedIntervalId, startDate, endDate);
    }

    public ValueTask InitializePlayersChart(object labels, object data, string selectedChartId)
    {
        return JsInterop.InvokeVoidAsync("initializePlayersChart", labels, data, selectedChartId);
    }

    public ValueTask InitializeChartBar(object labels, object data, string selectedChartId, string currentLabel, object predictedValue)
    {
        return JsInterop.InvokeVoidAsync("initializeChartBar", labels, data, selectedChartId, currentLabel, predictedValue);
    }

    public ValueTask InitializeDoubleChartBar(object labels, object data1, object data2, string selectedChartId, string currentLabel, string data1Label, string data2Label, object predictedValue, object maxSecondAxis)
    {
        return JsInterop.InvokeVoidAsync("initializeDoubleChartBar", labels, data1, data2, selectedChartId, currentLabel, data1Label, data2Label, predictedValue, maxSecondAxis);
    }

    public ValueTask InitializeHorizontalChartBar(object labels, object data1, object data2, string selectedChartId, string data1Label, string data2Label)
    {
        return JsInterop.InvokeVoidAsync("initializeHorizontalChartBar", labels, data1, data2, selectedChartId, data1Label, data2Label);
    }

    public ValueTask InitializeGameCompareChart(object labels, object data, object dataLabels, string selectedChartId)
    {
        return JsInterop.InvokeVoidAsync("initializeGameCompareChart", labels, data, dataLabels, selectedChartId);
    }

    public ValueTask InitializePieChart(object labels, object data, string selectedChartId)
    {
        return JsInterop.InvokeVoidAsync("initializePieChartBar", labels, data, selectedChartId);
    }

    public ValueTask InitializeSelect()
    {
        return JsInterop.InvokeVoidAsync("initializeSelect");
    }

    public ValueTask WidgetCollapse(string selectedWidgetId)
    {
        return JsInterop.InvokeVoidAsync("widgetCollapse", selectedWidgetId);
    }

    public ValueTask WidgetExpand(string selectedWidgetId)
    {
        return JsInterop.InvokeVoidAsync("widgetExpand", selectedWidgetId);
    }

    public ValueTask InitializeSelect2(string selectId)
    {
        return JsInterop.InvokeVoidAsync("select2example", selectId);
    }

    public ValueTask KnobStart()
    {
        return JsInterop.InvokeVoidAsync("knobStart");
    }

    public ValueTask SetText(string selector, string text)
    {
        return JsInterop.InvokeVoidAsync("setText", selector, text);
    }

    public ValueTask Show(string selector)
    {
        return JsInterop.InvokeVoidAsync("show", selector);
    }

    public ValueTask Hide(string selector)
    {
        return JsInterop.InvokeVoidAsync("hide", selector);
    }

    /// <summary>
    /// Payload for setChart; its lowercase property names already match the camel-case names the
    /// interop serializer sends. Each color defaults to a blue shade unless SetChart recolors the
    /// background and border.
    /// </summary>
    public class ChartDataSet
    {
        public string label { get; set; }
        public string backgroundColor { get; set; } = "rgba(60,141,188,0.9)";
        public string borderColor { get; set; } = "rgba(60,141,188,0.8)";
        public string pointColor { get; set; } = "#3b8bba";
        public string pointStrokeColor { get; set; } = "rgba(60,141,188,1)";
        public string pointHighlightFill { get; set; } = "#fff";
        public string pointHighlightStroke { get; set; } = "rgba(60,141,188,1)";
        public bool pointRadius { get; set; }
        public decimal[] data { get; set; }
    }

    /// <summary>
    /// Runs its callback on Dispose; the constructor rejects a null callback with an
    /// ArgumentException.
    /// </summary>
    private class LoaderDisposable : IDisposable
    {
        public Action Callback { get; }

        public LoaderDisposable(Action callback)
        {
            Callback = callback ?? throw new ArgumentException("No callback provided!");
        }

        public void Dispose()
        {
            Callback?.Invoke();
        }
    }
}
