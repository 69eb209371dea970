/* compass.js: the site's own helpers, loaded by LayoutView after jQuery and jQuery Mobile. */

var xmlhttp;
var xmlContainer;

/* Fetches url_to_call and writes the answer into the element answer_container_id; until the
   answer arrives (or on an error) the element shows the request's state and status. */
function ajaxCall(url_to_call, answer_container_id)
{
    if (window.XMLHttpRequest) { xmlhttp = new XMLHttpRequest(); }
    else { xmlhttp = new ActiveXObject("Microsoft.XMLHTTP"); }
    xmlContainer = document.getElementById(answer_container_id);
    xmlhttp.onreadystatechange = function()
    {
        if (xmlhttp.readyState == 4 && xmlhttp.status == 200) { xmlContainer.innerHTML = xmlhttp.responseText; }
        else { xmlContainer.innerHTML = "state: " + xmlhttp.readyState + ", status: " + xmlhttp.status; }
    };
    xmlhttp.open("GET", url_to_call, true);
    xmlhttp.send();
}

function hide(id) { var x = document.getElementById(id); x.style.visibility = 'hidden'; x.style.display = 'none'; }
function show(id) { var x = document.getElementById(id); x.style.visibility = 'visible'; x.style.display = 'block'; }
