// Client script of the UISigma controls: the functions that their markup and Page's
// launch script call. Pages include it with a script tag.

var m_blnChanged = false;
var m_objSelectedRow = null;

function getByID(strID) {
	return document.getElementById(strID);
}
window.getByID = getByID;

function trackChange() {
	m_blnChanged = true;
}

// The caption of a labelled check box follows its new state.
function switchCheck(objBox) {
	var objWrapper = objBox.parentNode;
	var strLabel = objWrapper.getAttribute(objBox.checked ? "checkedLabel" : "uncheckedLabel");
	objWrapper.lastChild.innerHTML = strLabel == null ? "" : strLabel;
}

// Posts the form back with the box's name in txt__SubmitControlID__ when the wrapper asks for it
// (fireCheck, or fireChecked / fireUnchecked for the new state), so Page raises CheckedChanged.
function fireCheckBoxEvent(objBox) {
	var objWrapper = objBox.parentNode;
	if (objWrapper.getAttribute("fireCheck") != null
		|| objWrapper.getAttribute(objBox.checked ? "fireChecked" : "fireUnchecked") != null) {
		getByID("txt__SubmitControlID__").value = objBox.name;
		ActionsBeforeSubmit();
		document.forms[0].submit();
	}
}

// The caption's click goes on to the box, which fires; the caption only hands the focus on.
function fireCheckBoxLabelEvent(objLabel) {
	objLabel.parentNode.firstChild.focus();
}

function Help(strText) {
	window.status = strText;
}

function clearHelp() {
	Help("");
}

function setParentHelp(objElement) {
	Help(objElement.parentNode.title);
}

function setParentHelpAndActive(objElement) {
	setParentHelp(objElement);
	objElement.parentNode.setAttribute("active", "1");
}

function clearParentHelpAndActive(objElement) {
	clearHelp();
	objElement.parentNode.removeAttribute("active");
}

function selectRow(objRow) {
	if (m_objSelectedRow != null)
		m_objSelectedRow.removeAttribute("selected");
	m_objSelectedRow = objRow;
	if (objRow != null)
		objRow.setAttribute("selected", "1");
}

function parentElementN(objElement, intLevels) {
	for (var i = 0; i < intLevels && objElement != null; i++)
		objElement = objElement.parentNode;
	return objElement;
}

// The fields of txtClientDataStorage, separated by "|"; the fourth names the focused control.
function getClientData() {
	var objStorage = getByID("txtClientDataStorage");
	var arrData = objStorage == null ? [] : objStorage.value.split("|");
	while (arrData.length < 5)
		arrData.push("");
	return arrData;
}

function trackFocus() {
	var objStorage = getByID("txtClientDataStorage");
	if (objStorage != null && document.activeElement != null) {
		var arrData = getClientData();
		arrData[3] = document.activeElement.name;
		objStorage.value = arrData.join("|");
	}
}

// The pager's buttons keep no view state of their own on the client.
function collapsePanViewStorage(objElement) {
}

// Called before the form is submitted; nothing is due by default.
function ActionsBeforeSubmit() {
}

window.addEventListener("load", function() {
	var arrFocus = document.getElementsByName(getClientData()[3]);
	if (arrFocus.length > 0)
		arrFocus[0].focus();
});
