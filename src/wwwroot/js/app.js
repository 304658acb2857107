// The functions the C# calls by name through IJSRuntime (JS.cs) and the markup's inline handlers
// (Shared/Cards/PartResultCard.razor). Needs jQuery, Bootstrap 4, AdminLTE 3, Chart.js 4, moment,
// daterangepicker, jQuery Knob and Select2, loaded before this file by index.html.

// Same five colors as JS.SetChart's default palette.
var chartColors = ["#007bff", "#dc3545", "#ffc107", "#f012be", "#28a745"];
// Same colors, in the same order, as DevicesPage.RowColors, so a pie matches its table.
var pieColors = ["#00a65a", "#f56954", "#f39c12", "#17a2b8", "#8F62D3"];

// Most callers send the label and data arrays as JSON text (JsonConvert.SerializeObject).
function list(value) {
    return typeof value === "string" ? JSON.parse(value) : value;
}

// Runs fn with the element once it exists: several pages ask for a chart before the render
// that puts its container in the page.
function whenElement(id, fn) {
    var el = document.getElementById(id);
    if (el) {
        fn(el);
        return;
    }
    var observer = new MutationObserver(function () {
        var found = document.getElementById(id);
        if (found) {
            observer.disconnect();
            fn(found);
        }
    });
    observer.observe(document.body, { childList: true, subtree: true });
    setTimeout(function () { observer.disconnect(); }, 10000);
}

// The chart ids name <div data-height="…"> containers: the chart gets a canvas inside, as high as
// data-height says. A chart drawn there before is replaced.
function drawChart(id, config) {
    whenElement(id, function (el) {
        var canvas = el;
        if (el.tagName !== "CANVAS") {
            el.style.height = (parseInt(el.getAttribute("data-height"), 10) || 200) + "px";
            canvas = el.querySelector("canvas");
            if (!canvas) {
                canvas = document.createElement("canvas");
                el.appendChild(canvas);
            }
            config.options = Object.assign({ maintainAspectRatio: false }, config.options);
        }
        var old = Chart.getChart(canvas);
        if (old) {
            old.destroy();
        }
        new Chart(canvas, config);
    });
}

// The predicted rest of the current interval, stacked on its bar: the last label equal to
// currentLabel (the current week or month) gets predictedValue, the others nothing.
function predictionData(labels, currentLabel, predictedValue) {
    var index = labels.lastIndexOf(currentLabel);
    return labels.map(function (label, i) { return i === index ? predictedValue : null; });
}

function setChart(id, labels, datasets) {
    datasets.forEach(function (dataset) {
        // ChartDataSet.pointRadius is a bool: false hides the points.
        dataset.pointRadius = dataset.pointRadius ? 3 : 0;
    });
    drawChart(id, { type: "line", data: { labels: labels, datasets: datasets } });
}

function initializePlayersChart(labels, data, selectedChartId) {
    drawChart(selectedChartId, {
        type: "line",
        data: { labels: list(labels), datasets: [{ data: list(data), borderColor: chartColors[0], backgroundColor: chartColors[0] }] },
        options: { plugins: { legend: { display: false } } }
    });
}

function initializeChartBar(labels, data, selectedChartId, currentLabel, predictedValue) {
    labels = list(labels);
    drawChart(selectedChartId, {
        type: "bar",
        data: {
            labels: labels,
            datasets: [
                { label: currentLabel, data: list(data), backgroundColor: chartColors[0], stack: "current" },
                { label: "Prediction", data: predictionData(labels, currentLabel, predictedValue), backgroundColor: "rgba(0,123,255,0.35)", stack: "current" }
            ]
        },
        options: {
            plugins: { legend: { display: false } },
            scales: { x: { stacked: true }, y: { stacked: true, beginAtZero: true } }
        }
    });
}

// Two series side by side (e.g. this year and last year), the prediction stacked on the first.
function initializeDoubleChartBar(labels, data1, data2, selectedChartId, currentLabel, data1Label, data2Label, predictedValue, maxSecondAxis) {
    labels = list(labels);
    drawChart(selectedChartId, {
        type: "bar",
        data: {
            labels: labels,
            datasets: [
                { label: data1Label, data: list(data1), backgroundColor: chartColors[0], stack: "first" },
                { label: "Prediction", data: predictionData(labels, currentLabel, predictedValue), backgroundColor: "rgba(0,123,255,0.35)", stack: "first" },
                { label: data2Label, data: list(data2), backgroundColor: "#ced4da", stack: "second" }
            ]
        },
        options: {
            scales: { x: { stacked: true }, y: { stacked: true, beginAtZero: true, suggestedMax: maxSecondAxis } }
        }
    });
}

function initializeHorizontalChartBar(labels, data1, data2, selectedChartId, data1Label, data2Label) {
    drawChart(selectedChartId, {
        type: "bar",
        data: {
            labels: list(labels),
            datasets: [
                { label: data1Label, data: list(data1), backgroundColor: chartColors[0] },
                { label: data2Label, data: list(data2), backgroundColor: "#ced4da" }
            ]
        },
        options: { indexAxis: "y" }
    });
}

// data holds one series per game, dataLabels the games' names in the same order.
function initializeGameCompareChart(labels, data, dataLabels, selectedChartId) {
    var names = list(dataLabels);
    drawChart(selectedChartId, {
        type: "line",
        data: {
            labels: list(labels),
            datasets: list(data).map(function (series, i) {
                var color = chartColors[i % chartColors.length];
                return { label: names[i], data: series, borderColor: color, backgroundColor: color };
            })
        }
    });
}

function initializePieChartBar(labels, data, selectedChartId) {
    labels = list(labels);
    drawChart(selectedChartId, {
        type: "pie",
        data: {
            labels: labels,
            datasets: [{ data: list(data), backgroundColor: labels.map(function (l, i) { return pieColors[i % pieColors.length]; }) }]
        },
        // The PieGraphTable beside each pie lists the labels in the same colors.
        options: { plugins: { legend: { display: false } } }
    });
}

// Toast through AdminLTE's Toasts plugin, whose options these arguments are.
function showToast(title, body, icon, fade, delay, autohide, cssClass) {
    $(document).Toasts("create", {
        title: title,
        body: body,
        icon: icon,
        fade: fade,
        delay: delay,
        autohide: autohide,
        class: cssClass
    });
}

// The full-page spinner in index.html (#loader).
function showLoader() {
    document.getElementById("loader").style.display = "flex";
}

function hideLoader() {
    document.getElementById("loader").style.display = "none";
}

// Stand-in: the login page calls this after its first render ("Check for SignIN method
// signing"), but neither the name nor the caller says what it should do, so it does nothing.
function loginSignIN() {
}

function click(selector) {
    var el = document.querySelector(selector);
    if (el) {
        el.click();
    }
}

function setText(selector, text) {
    var el = document.querySelector(selector);
    if (el) {
        el.textContent = text;
    }
}

// Undoes the element's inline display:none.
function show(selector) {
    var el = document.querySelector(selector);
    if (el) {
        el.style.display = "";
    }
}

function hide(selector) {
    var el = document.querySelector(selector);
    if (el) {
        el.style.display = "none";
    }
}

// The ids are those of a card's collapse button (data-card-widget="collapse") or of the card.
function widgetCollapse(selectedWidgetId) {
    $("#" + selectedWidgetId).CardWidget("collapse");
}

function widgetExpand(selectedWidgetId) {
    $("#" + selectedWidgetId).CardWidget("expand");
    // A body that Blazor renders only after this call has no slide to end the expand, which
    // would leave the card marked collapsed and its body hidden.
    $("#" + selectedWidgetId).closest(".card").removeClass("collapsed-card expanding-card");
}

// Date range pickers on the button #dateRangeId. On a choice the range goes into the button's
// <span> and into the hidden input #selectedIntervalId as "start - end", then a change event
// lets Blazor's binding read it. The pages' IntervalChanged split that text on '-' and parse
// each side with "d.M.yyyy H:mm" (with time) or "d.M.yyyy" (no time); moment's D.M.YYYY H:mm
// writes exactly that. Setting up writes only the label and returns that choice, for a caller
// whose page loads its start range only when it comes in.
function dateRangePicker(dateRangeId, selectedIntervalId, start, end, withTime) {
    var format = withTime ? "D.M.YYYY H:mm" : "D.M.YYYY";
    var button = $("#" + dateRangeId);
    var setLabel = function (from, to) {
        button.find("span").text(from.format(format) + " - " + to.format(format));
    };
    button.daterangepicker({
        startDate: start,
        endDate: end,
        timePicker: withTime,
        timePicker24Hour: true,
        locale: { format: format, firstDay: 1 },
        ranges: {
            "Today": [moment().startOf("day"), moment().endOf("day")],
            "Yesterday": [moment().subtract(1, "days").startOf("day"), moment().subtract(1, "days").endOf("day")],
            "Last 7 Days": [moment().subtract(6, "days").startOf("day"), moment().endOf("day")],
            "Last 30 Days": [moment().subtract(29, "days").startOf("day"), moment().endOf("day")],
            "This Month": [moment().startOf("month"), moment().endOf("month")],
            "Last Month": [moment().subtract(1, "month").startOf("month"), moment().subtract(1, "month").endOf("month")]
        }
    }, choose);
    setLabel(start, end);
    return choose;

    function choose(from, to) {
        setLabel(from, to);
        var input = document.getElementById(selectedIntervalId);
        input.value = from.format(format) + " - " + to.format(format);
        input.dispatchEvent(new Event("change", { bubbles: true }));
    }
}

// From startDate ("yyyy-MM-dd") 0:00 to the end of today, with times. The pages with times
// (Casinos' summary table, a player's retention) load the start range only when it comes in, so
// it is handed on as a choice would be.
function initializeDateRange(dateRangeId, selectedIntervalId, startDate) {
    var start = moment(startDate, "YYYY-MM-DD").startOf("day"), end = moment().endOf("day");
    dateRangePicker(dateRangeId, selectedIntervalId, start, end, true)(start, end);
}

// From startDate to today, days only.
function initializeDateRangeNoTime(dateRangeId, selectedIntervalId, startDate) {
    dateRangePicker(dateRangeId, selectedIntervalId, moment(startDate, "YYYY-MM-DD"), moment().startOf("day"), false);
}

// From startDate to endDate (both "yyyy-MM-dd"), days only.
function initializeDateRangeNoTimeDateSubtract(dateRangeId, selectedIntervalId, startDate, endDate) {
    dateRangePicker(dateRangeId, selectedIntervalId, moment(startDate, "YYYY-MM-DD"), moment(endDate, "YYYY-MM-DD"), false);
}

// Select2 only turns a <select> into its own widget and tells the change through jQuery, so the
// change is passed on as a DOM event for Blazor's binding.
function select2Init(selects) {
    selects.select2().on("select2:select select2:unselect", function () {
        this.dispatchEvent(new Event("change", { bubbles: true }));
    });
}

function initializeSelect() {
    select2Init($(".select2"));
}

function select2example(selectId) {
    select2Init($("#" + selectId));
}

// jQuery Knob dials on every input.knob; it skips inputs it has already set up.
function knobStart() {
    $(".knob").knob();
}

// PartResultCard's win-line rows: mark the row and the listed matrix cells ("symbol-i-j,…").
function highlightMatrix(row, ids) {
    row.classList.add("table-active");
    ids.split(",").forEach(function (id) {
        var cell = document.getElementById(id);
        if (cell) {
            cell.classList.add("bg-warning");
        }
    });
}

function unhighlightMatrix(row, ids) {
    row.classList.remove("table-active");
    ids.split(",").forEach(function (id) {
        var cell = document.getElementById(id);
        if (cell) {
            cell.classList.remove("bg-warning");
        }
    });
}
