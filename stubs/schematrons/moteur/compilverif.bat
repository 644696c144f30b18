#!/bin/sh
# Stand-in for the validation engine's batch compilverif.bat, which cannot be had here; run by
# the stand-in cmd.exe from the moteur folder as: compilverif.bat <CDA name> [<schematron name>].
# It validates <root>/<CDA name>.xml against cda.xsd (the CDA schema's stand-in) and writes
# <root>/schematrons/rapports/<CDA name>_validCDA.xml; when <root>/schematrons/<schematron
# name>.sch exists, it runs that ISO Schematron and writes the SVRL report
# <CDA name>_verif_<schematron name>.xml beside it. The work is done by Debian's python3-lxml.
exec /usr/bin/python3 - "$@" <<'PYTHON'
import datetime, os, pathlib, sys
from lxml import etree, isoschematron

cda_name = sys.argv[1]
sch_name = sys.argv[2] if len(sys.argv) > 2 else ""
root = os.path.abspath(os.path.join("..", ".."))
reports = os.path.join(root, "schematrons", "rapports")
cda_path = os.path.join(root, cda_name + ".xml")
cda = etree.parse(cda_path)

schema = etree.XMLSchema(etree.parse("cda.xsd"))
schema.validate(cda)
result = etree.Element("xsd-validation", errorCount=str(len(schema.error_log)))
for error in schema.error_log:
    etree.SubElement(result, "xsd-validation-error").text = "Ligne %d: %s" % (error.line, error.message)
etree.ElementTree(result).write(os.path.join(reports, cda_name + "_validCDA.xml"),
                                xml_declaration=True, encoding="UTF-8")

sch_path = os.path.join(root, "schematrons", sch_name + ".sch")
if sch_name and os.path.isfile(sch_path):
    schematron = isoschematron.Schematron(etree.parse(sch_path), store_report=True)
    schematron.validate(cda)
    report = schematron.validation_report
    report.getroot().set("document", pathlib.Path(cda_path).as_uri())
    report.getroot().set("dateHeure", datetime.datetime.now().strftime("%d/%m/%Y %H:%M:%S"))
    report.write(os.path.join(reports, "%s_verif_%s.xml" % (cda_name, sch_name)),
                 xml_declaration=True, encoding="UTF-8")
PYTHON
